/*
 * Parses a read or write request. After the two opcode bytes, the payload is split at NUL
 * characters into the file name, the mode and option name/value pairs. Each known option is found
 * by looking up its name and parsing the entry after it. A missing option, or one whose value
 * fails to parse, stays null, and the session treats that as absent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using TFTPServer.NetworkOperationsManager.Properties;

namespace TFTPServer.NetworkOperationsManager.UDPDatagramms
{
    public class UDPRequestDatagramm : UDPDatagramm
    {
        private string _fileName;
        private TFTPModes _mode;
        /// <summary>
        /// These four nullable options are what TFTPUploadSession checks to choose extended mode.
        /// </summary>
        private int? _blksize;
        private long? _tSize;
        private long? _size;
        private int? _timeout;

        public string FileName 
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        public TFTPModes Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        public int? Blksize 
        {
            get { return _blksize; }
            set { _blksize = value; }
        }

        public long? TSize
        {
            get { return _tSize; }
            set { _tSize = value; }
        }

        public long? Size
        {
            get { return _size; }
            set { _size = value; }
        }

        public int? Timeout
        {
            get { return _timeout; }
            set { _timeout = value; }
        }


        [Localizable(false)]
        public override void ParseDatagramm(byte[] datagrammData)
        {
            // Example: "a.txt\0octet\0blksize\01024\0" gives
            // ["a.txt","octet","blksize","1024",""], where the last NUL leaves an empty entry. A
            // payload with no NUL has one element, and reading dataString[1] then throws.
            var dataString = Encoding.ASCII.GetString(datagrammData.Skip(2).ToArray()).Split(new string[] { "\0" }, StringSplitOptions.None).ToList();
            _fileName = GetFileNameFromDatagramm(dataString[0]);
            _mode = GetModeFromDatagramm(dataString[1]);
            // Option names are case-insensitive, so they are matched in lower case; the file name keeps its case.
            dataString = dataString.Select((s, i) => i < 2 ? s : s.ToLowerInvariant()).ToList();
            _blksize = GetBlksizeFromDatagramm(dataString);
            _timeout = GetTimeoutFromDatagramm(dataString);
            _size = GetSizeFromDatagramm(dataString);
            _tSize = GetTsizeFromDatagramm(dataString);
        }

        private string GetFileNameFromDatagramm(string datagrammData)
        {
            return datagrammData;
        }

        private TFTPModes GetModeFromDatagramm(string datagrammData)
        {
            TFTPModes tftpMode;
            // The parse ignores case, so "OCTET" is accepted. Because Enum.TryParse also accepts
            // numeric text, "2" parses as octet. Any other text throws.
            if (TFTPModes.TryParse(datagrammData, true, out tftpMode))
            {
                return tftpMode;
            }
            throw new Exception(String.Format(Resources.UDPRequestDatagramm_GetModeFromDatagramm_Error__Mode_can_not_be_parsed_properly_from_value__0_, datagrammData));
        }

        private long? GetTsizeFromDatagramm(List<string> datagrammData)
        {
            long? tSize = null;
            long buf;
            // IndexOf takes the first match. A name written as the very last entry, with no NUL
            // after it, makes index+1 run past the list and throws ArgumentOutOfRangeException.
            // "tsize" followed by one NUL gets the empty trailing entry, which fails to parse and
            // leaves null.
            if (datagrammData.Contains(UDPDatagrammParameterNames.tsize.ToString()) &&
                Int64.TryParse(datagrammData[datagrammData.IndexOf(UDPDatagrammParameterNames.tsize.ToString()) + 1], out buf)
                )
            {
                tSize = buf;
            }
            return tSize;
        }

        private long? GetSizeFromDatagramm(List<string> datagrammData)
        {
            long? size = null;
            long buf;
            if (datagrammData.Contains(UDPDatagrammParameterNames.size.ToString()) &&
                Int64.TryParse(datagrammData[datagrammData.IndexOf(UDPDatagrammParameterNames.size.ToString()) + 1], out buf)
                )
            {
                size = buf;
            }
            return size;
        }

        private int? GetTimeoutFromDatagramm(List<string> datagrammData)
        {
            int? timeout = null;
            int buf;
            if (datagrammData.Contains(UDPDatagrammParameterNames.timeout.ToString()) &&
                Int32.TryParse(datagrammData[datagrammData.IndexOf(UDPDatagrammParameterNames.timeout.ToString()) + 1], out buf)
                )
            {
                timeout = buf;
            }
            return timeout;
        }

        private int? GetBlksizeFromDatagramm(List<string> datagrammData)
        {
            int? blksize = null;
            int buf;
            // blksize is parsed as Int32, so a value too large for it fails TryParse and leaves
            // the option null.
            if (datagrammData.Contains(UDPDatagrammParameterNames.blksize.ToString()) &&
                Int32.TryParse(datagrammData[datagrammData.IndexOf(UDPDatagrammParameterNames.blksize.ToString()) + 1], out buf)       
                )
            {
                blksize = buf;
            }
            return blksize;
        }
    }
}
