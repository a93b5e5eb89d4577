using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using TFTPServer.Foundation.Definitions;

namespace TFTPServer.NetworkOperationsManager.UDPDatagramms
{
    public class ERRORDatagramm : UDPDatagramm
    {
        #region Private static fields
        /// <summary>
        /// Dictionary which contains error code as enum and correstponding error messages
        /// </summary>
        private static readonly Dictionary<TFTPErrorCode, string> ErroMessages = new Dictionary<TFTPErrorCode, string>();
        #endregion

        #region Constructors

        public ERRORDatagramm()
        {
        }

        /// <summary>
        /// Constructor with error code. Error message will be obtain from error messages dictionary 
        /// </summary>
        /// <param name="code"></param>
        public ERRORDatagramm(TFTPErrorCode code)
        {
            // A code missing from the dictionary makes this constructor throw before ErrorCode is
            // assigned.
            ErrorMessage = GetErrorMessageByCode(code);
            ErrorCode = code;
        }

        /// <summary>
        /// Constructor with specified Error code and Error message
        /// </summary>
        /// <param name="code"></param>
        /// <param name="message"></param>
        public ERRORDatagramm(TFTPErrorCode code, string message)
        {
            ErrorMessage = message;
            ErrorCode = code;
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Error code
        /// </summary>
        public TFTPErrorCode ErrorCode { get; set; }

        /// <summary>
        /// Error message
        /// </summary>
        public string ErrorMessage { get; set; }
        #endregion

        #region Public Methods

        /// <summary>
        /// Parses Error UDP datagram sent as an byte array
        /// </summary>
        /// <param name="datagrammData"></param>
        public override void ParseDatagramm(byte[] datagrammData)
        {
            // Opcode must be set before parsing; the datagram body itself is not checked for its
            // opcode here.
            if (this.Opcode == TFTPOpcodes.ERROR)
            {
                ErrorCode = GetErrorCodeFromDatagramm(datagrammData);
                ErrorMessage = GetErrorMessageCodeFromDatagramm(datagrammData);
            }
            else
            {
                throw new Exception(string.Format(Properties.Resources.ERRORDatagramm_ParseDatagramm_, Opcode));
            }
        }

        /// <summary>
        /// Return datagram data in form of byte[]
        /// </summary>
        /// <returns></returns>
        public byte[] GetDatagramBytes()
        {
            string str = ErrorMessage;
            // Length is two opcode bytes, two code bytes, the message and one terminating zero; a
            // 5-character message needs 10 bytes.
            byte[] buffer = new byte[str.Length + 5];

            buffer[0] = 0;
            buffer[1] = Convert.ToByte(TFTPOpcodes.ERROR);

            // Only the low byte of the code is written; buffer[2] stays at its default zero, so
            // codes above 255 cannot be encoded.
            buffer[3] = Convert.ToByte(ErrorCode);

            // This byte is overwritten by the first message character, or by the terminator when
            // the message is empty.
            buffer[4] = 0;

            // Add error description after start of the datagramm
            AddString(str, buffer, 4);

            return buffer;
        }
        #endregion

        #region Private methods
        private static string GetErrorMessageCodeFromDatagramm(byte[] datagrammData)
        {
            // The message runs from the fifth byte up to its zero terminator.
            return Encoding.ASCII.GetString(datagrammData.Skip(4).TakeWhile(b => b != 0).ToArray());
        }

        private TFTPErrorCode GetErrorCodeFromDatagramm(byte[] datagrammData)
        {
            // The two code bytes are read big-endian: bytes 0x01 and 0x02 give 256 * 1 + 2 = 258,
            // assuming BYTE_MAXIMUM is 255.
            int result = ((TFTPMaxBytesData.BYTE_MAXIMUM + 1) * datagrammData[2] + datagrammData[3]);
            // Any value from the dictionary count up (nine entries, codes 0 to 8) falls back to
            // code 0.
            var errorCode = (TFTPErrorCode)((result >= ErroMessages.Count) ? 0 : result);
            return errorCode;
        }

        /// <summary>
        /// Add string to byte[]
        /// </summary>
        /// <param name="sText"></param>
        /// <param name="buffer"></param>
        /// <param name="position"></param>
        private void AddString(string sText, byte[] buffer, int position)
        {
            char ch;
            string str = sText;
            for (int i = 0; i < str.Length; i++)
            {
                ch = str[i];
                // Convert.ToByte throws OverflowException for any character above 255, so the
                // message must stay within single-byte characters.
                buffer[position] = Convert.ToByte(ch);
                position++;
            }
            buffer[position] = 0;
        }

        /// <summary>
        /// Message texts are resolved once, in the resource culture current at first use of the
        /// type, and never refreshed afterwards.
        /// </summary>
        static ERRORDatagramm()
        {
            ErroMessages.Add(TFTPErrorCode.NotDefined, Properties.Resources.ERRORDatagramm_ERRORDatagramm_Undefined_error);
            ErroMessages.Add(TFTPErrorCode.FileNotFound, Properties.Resources.ERRORDatagramm_ERRORDatagramm_File_not_found);
            ErroMessages.Add(TFTPErrorCode.AccessViolation, Properties.Resources.ERRORDatagramm_ERRORDatagramm_Access_violation);
            ErroMessages.Add(TFTPErrorCode.DiskFull, Properties.Resources.ERRORDatagramm_ERRORDatagramm_Disk_full_or_allocation_exceeded);
            ErroMessages.Add(TFTPErrorCode.IllegalOperation, Properties.Resources.ERRORDatagramm_ERRORDatagramm_Illegal_TFTP_operation);
            ErroMessages.Add(TFTPErrorCode.UnknownTransferId, Properties.Resources.ERRORDatagramm_ERRORDatagramm_Unknown_transfer_ID);
            ErroMessages.Add(TFTPErrorCode.FileAlreadyExists, Properties.Resources.ERRORDatagramm_ERRORDatagramm_File_already_exists);
            ErroMessages.Add(TFTPErrorCode.NoSuchUser, Properties.Resources.ERRORDatagramm_ERRORDatagramm_No_such_user);
            ErroMessages.Add(TFTPErrorCode.Rfc2347OptionNotAccepted, Properties.Resources.ERRORDatagramm_ERRORDatagramm_Options_not_supported);
        }

        /// <summary>
        /// Get error message by code
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static string GetErrorMessageByCode(TFTPErrorCode code)
        {
            // Throws KeyNotFoundException for any code that was not registered in the static
            // constructor.
            return ErroMessages[code];
        }
        #endregion
    }
}
