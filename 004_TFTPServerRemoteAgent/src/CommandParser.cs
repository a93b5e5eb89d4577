/*
 * Encodes control commands, replies and change notices as byte arrays, and decodes them again.
 * Every message starts with three header bytes: 100, then 200 for a command, 202 for a reply to a
 * request or 203 for an update, then a command or update code. The payload starts at offset 3. A
 * payload is decimal ASCII text, one value byte, UTF-8 text, zero-terminated ASCII fields, or a
 * BinaryFormatter stream of the settings object. The Get methods skip the header without reading
 * it, so the caller must choose the right one from the header first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using TFTPServer.Foundation.Definitions;
using System.Net;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Diagnostics;

namespace TFTPServer.RemoteAgent
{
    internal static class CommandParser
    {
        /// <summary>
        /// Shared text of every ArgumentException thrown here and of the binder's
        /// SerializationException, so a caller can't tell from the message which field was
        /// malformed.
        /// </summary>
        private const string IncorrectCommandMessage = "Incorrect command format";

        /// <summary>
        /// Reads the port as decimal ASCII after the header: for the bytes 100, 200, code, '6', '9'
        /// the text is "69" and the result is 69. An empty payload, non-digits, a value beyond int
        /// range or an array shorter than three bytes all end as ArgumentException.
        /// </summary>
        public static int GetPort(byte[] data)
        {
            try
            {
                string text = Encoding.ASCII.GetString(data, 3, data.Length - 3);
                return Convert.ToInt32(text);
            }
            catch
            {
                throw new ArgumentException(IncorrectCommandMessage);
            }
        }

        /// <summary>
        /// Writes the port as its decimal text so GetPort can read it back; the array holds the
        /// digits plus the three header bytes, so 69 gives a five-byte command.
        /// </summary>
        public static byte[] MakeSetPortCommand(int portNumber)
        {
            string text = portNumber.ToString();
            byte[] dataNum = Encoding.ASCII.GetBytes(text);
            byte[] command = new byte[dataNum.Length + 3];
            SetCommandHeaderBytes(command, RemoteConstants.RemoteCommands.CmdSetPort);
            Array.Copy(dataNum, 0, command, 3, dataNum.Length);
            return command;
        }

        public static byte[] MakeStartServerCommand()
        {
            byte[] command = new byte[3];
            SetCommandHeaderBytes(command, RemoteConstants.RemoteCommands.CmdStartSever);
            return command;
        }

        public static byte[] MakeStopServerCommand()
        {
            byte[] command = new byte[3];
            SetCommandHeaderBytes(command, RemoteConstants.RemoteCommands.CmdStopServer);
            return command;
        }

        public static byte[] MakeStartSessionCommand()
        {
            byte[] command = new byte[3];
            SetCommandHeaderBytes(command, RemoteConstants.RemoteCommands.CmdStartSession);
            return command;
        }

        public static byte[] MakeEndSessionCommand()
        {
            byte[] command = new byte[3];
            SetCommandHeaderBytes(command, RemoteConstants.RemoteCommands.CmdEndSession);
            return command;
        }

        /// <summary>
        /// The enum is stored as a single byte at offset 3, so only values that fit in a byte
        /// survive the cast; GetFileTransferPermissions accepts only 0, 1 or 2 back.
        /// </summary>
        public static byte[] MakeSetTransferPermissionCommand(FileTransferPermissions permissions)
        {
            byte[] command = new byte[4];
            SetCommandHeaderBytes(command, RemoteConstants.RemoteCommands.CmdSetTransferPermission);
            command[3] = (byte)permissions;
            return command;
        }

        public static FileTransferPermissions GetFileTransferPermissions(byte[] data)
        {
            // Rejects any length other than four and any value above 2 before casting, so an
            // out-of-range byte never becomes an undefined enum value.
            if (data.Length != 4 || data[3] > 2)
            {
                throw new ArgumentException(IncorrectCommandMessage);
            }

            return (FileTransferPermissions)data[3];
        }

        public static byte[] MakeAddIPPermissionsCommand(IEnumerable<IPPermission> ipPermissions)
        {
            List<byte> commandBytes = new List<byte>();
            commandBytes.Add((byte)100);
            commandBytes.Add((byte)200);
            commandBytes.Add((byte)RemoteConstants.RemoteCommands.CmdAddIpPermissions);
            foreach (var ipPermission in ipPermissions)
            {
                byte downloadPermission = ipPermission.IsDownloadsAllowed ? (byte)1 : (byte)0;
                byte uploadPermission = ipPermission.IsUploadsAllowed ? (byte)1 : (byte)0;
                byte[] startIp = Encoding.ASCII.GetBytes(ipPermission.StartAddress.ToString());
                byte[] endIp = Encoding.ASCII.GetBytes(ipPermission.EndAddress.ToString());

                commandBytes.Add(downloadPermission);
                commandBytes.Add(uploadPermission);
                // Placeholder after the flags that GetAddedIPPermissions steps over without
                // reading.
                commandBytes.Add((byte)0);
                commandBytes.AddRange(startIp);
                commandBytes.Add((byte)0);
                commandBytes.AddRange(endIp);
                commandBytes.Add((byte)0);
            }
            return commandBytes.ToArray();
        }

        /// <summary>
        /// Walks records from offset 3 until the end of the array. In the 24-byte example the flags
        /// are read at 3 and 4 and the placeholder at 5 is skipped. The start address spans 6 to 13
        /// with its zero at 14, and the end address spans 15 to 22 with its zero at 23. Position
        /// then reaches 24, which ends the loop. A bad address surfaces as the exception from
        /// IPAddress.Parse, not as ArgumentException.
        /// </summary>
        public static IEnumerable<IPPermission> GetAddedIPPermissions(byte[] data)
        {
            List<IPPermission> permissions = new List<IPPermission>();
            int position = 3;
            while (position < data.Length)
            {
                // Only a byte of exactly 1 means allowed; any other value reads as false.
                bool downloadPermission = data[position] == 1;
                position++;
                bool uploadPermission = data[position] == 1;
                position++;
                position++; //skip byte
                IPAddress startAddress = GetIPAddress(ref position, data);
                IPAddress endAddress = GetIPAddress(ref position, data);
                permissions.Add(new IPPermission { StartAddress = startAddress, EndAddress = endAddress, IsDownloadsAllowed = downloadPermission, IsUploadsAllowed = uploadPermission });
            }
            return permissions;
        }

        /// <summary>
        /// Same framing as the add command but without the flag bytes and placeholder: each pair is
        /// start address text, zero, end address text, zero.
        /// </summary>
        public static byte[] MakeRemoveIPPermissionsCommand(IEnumerable<IPPermission> ipPermissions)
        {
            List<byte> commandBytes = new List<byte>();
            commandBytes.Add((byte)100);
            commandBytes.Add((byte)200);
            commandBytes.Add((byte)RemoteConstants.RemoteCommands.CmdRemoveIpPermissions);
            foreach (var ipPermission in ipPermissions)
            {
                byte[] startIp = Encoding.ASCII.GetBytes(ipPermission.StartAddress.ToString());
                byte[] endIp = Encoding.ASCII.GetBytes(ipPermission.EndAddress.ToString());

                commandBytes.AddRange(startIp);
                commandBytes.Add((byte)0);
                commandBytes.AddRange(endIp);
                commandBytes.Add((byte)0);
            }
            return commandBytes.ToArray();
        }

        /// <summary>
        /// Reads address pairs until the end of the array; the permissions returned keep both flags
        /// at their defaults because the message carries none.
        /// </summary>
        public static IEnumerable<IPPermission> GetRemovedIPPermissions(byte[] data)
        {
            List<IPPermission> permissions = new List<IPPermission>();
            int position = 3;
            while (position < data.Length)
            {
                IPAddress startAddress = GetIPAddress(ref position, data);
                IPAddress endAddress = GetIPAddress(ref position, data);
                permissions.Add(new IPPermission { StartAddress = startAddress, EndAddress = endAddress });
            }
            return permissions;
        }

        /// <summary>
        /// Sizes the array by the UTF-8 byte count, not the character count, because characters
        /// outside ASCII take more than one byte; a four-character folder ending in "Ü" needs five
        /// bytes, so the command is eight bytes.
        /// </summary>
        public static byte[] MakeSetRootFolderCommand(string rootFolder)
        {
            const int prefixBytesCount = 3;
            byte[] command = new byte[prefixBytesCount + Encoding.UTF8.GetByteCount(rootFolder)];
            SetCommandHeaderBytes(command, RemoteConstants.RemoteCommands.CmdSetRootFolder);
            Encoding.UTF8.GetBytes(rootFolder, 0, rootFolder.Length, command, prefixBytesCount);
            return command;
        }

        /// <summary>
        /// Decodes everything after the header as UTF-8, matching MakeSetRootFolderCommand; a
        /// three-byte message yields an empty string, and no other check is made.
        /// </summary>
        public static string GetRootFolder(byte[] data)
        {
            string message = Encoding.UTF8.GetString(data, 3, data.Length - 3);
            return message;
        }

        public static byte[] MakeSetFileConflictResolvingCommand(FileNamesConflictResolve conflictResolve)
        {
            byte[] command = new byte[4];
            SetCommandHeaderBytes(command, RemoteConstants.RemoteCommands.CmdSetFileConflictResolving);
            command[3] = (byte)conflictResolve;
            return command;
        }

        public static FileNamesConflictResolve GetFileConflictResolving(byte[] data)
        {
            if (data.Length != 4 || data[3] > 2)
            {
                throw new ArgumentException(IncorrectCommandMessage);
            }

            return (FileNamesConflictResolve)data[3];
        }

        /// <summary>
        /// ASCII gives one byte per character of the number's text, so the string length is also
        /// the payload length: 3000 becomes the four bytes '3', '0', '0', '0' and a seven-byte
        /// command.
        /// </summary>
        public static byte[] MakeSetTimeoutCommand(int timeout)
        {
            const int prefixBytesCount = 3;
            var timeoutString = timeout.ToString();
            byte[] command = new byte[prefixBytesCount + timeoutString.Length];
            SetCommandHeaderBytes(command, RemoteConstants.RemoteCommands.CmdSetTimeout);
            Encoding.ASCII.GetBytes(timeoutString, 0, timeoutString.Length, command, prefixBytesCount);
            return command;
        }

        public static int GetTimeout(byte[] data)
        {
            // Decimal text after the header, as MakeSetTimeoutCommand writes it; text that
            // Int32.Parse rejects, an empty payload included, becomes ArgumentException.
            string timeoutString = Encoding.ASCII.GetString(data, 3, data.Length - 3);
            try
            {
                int timeout = Int32.Parse(timeoutString);
                return timeout;
            }
            catch
            {
                throw new ArgumentException(IncorrectCommandMessage);
            }
        }

        /// <summary>
        /// Same layout as the timeout command: decimal ASCII digits after the header, so 5 gives a
        /// four-byte command.
        /// </summary>
        public static byte[] MakeSetMaximumRetransmitCommand(int retransmit)
        {
            const int prefixBytesCount = 3;
            string retransmitString = retransmit.ToString();
            byte[] command = new byte[prefixBytesCount + retransmitString.Length];
            SetCommandHeaderBytes(command, RemoteConstants.RemoteCommands.CmdSetMaximumRetransmit);
            Encoding.ASCII.GetBytes(retransmitString, 0, retransmitString.Length, command, prefixBytesCount);
            return command;
        }

        public static int GetMaximumRetransmit(byte[] data)
        {
            string retransmitString = Encoding.ASCII.GetString(data, 3, data.Length - 3);
            try
            {
                int retransmit = Int32.Parse(retransmitString);
                return retransmit;
            }
            catch
            {
                throw new ArgumentException(IncorrectCommandMessage);
            }
        }

        /// <summary>
        /// The level goes in one byte at offset 3; GetLoggerMode accepts back only 0, 1 or 2.
        /// </summary>
        public static byte[] MakeSetLoggerModeCommand(LoggingDetailsLevel error)
        {
            byte[] command = new byte[4];
            SetCommandHeaderBytes(command, RemoteConstants.RemoteCommands.CmdSetLoggerMode);
            command[3] = (byte)error;
            return command;
        }

        public static LoggingDetailsLevel GetLoggerMode(byte[] data)
        {
            if (data.Length != 4 || data[3] > 2)
            {
                throw new ArgumentException(IncorrectCommandMessage);
            }

            return (LoggingDetailsLevel)data[3];
        }

        /// <summary>
        /// The flag is sent as 1 or 0 in the fourth byte; GetDirTxtMode refuses any other value.
        /// </summary>
        public static byte[] MakeSetDirTxdtMoeCommand(bool isDirTxtSupport)
        {
            byte[] command = new byte[4];
            SetCommandHeaderBytes(command, RemoteConstants.RemoteCommands.CmdSetDirTxtMode);
            command[3] = isDirTxtSupport ? (byte)1 : (byte)0;
            return command;
        }

        public static bool GetDirTxtMode(byte[] data)
        {
            if (data.Length != 4 || data[3] > 1)
            {
                throw new ArgumentException(IncorrectCommandMessage);
            }

            return data[3] == 1;
        }

        /// <summary>
        /// A request with no payload: the three header bytes alone identify it, as with the other
        /// Get request builders that follow.
        /// </summary>
        public static byte[] MakeGetActiveDownloadsCommand()
        {
            byte[] command = new byte[3];
            SetCommandHeaderBytes(command, RemoteConstants.RemoteCommands.CmdGetActiveDownloads);
            return command;
        }

        public static byte[] MakeGetActiveUploadsCommand()
        {
            byte[] command = new byte[3];
            SetCommandHeaderBytes(command, RemoteConstants.RemoteCommands.CmdGetActiveUploads);
            return command;
        }

        public static byte[] MakeGetServerStatusCommand()
        {
            byte[] command = new byte[3];
            SetCommandHeaderBytes(command, RemoteConstants.RemoteCommands.CmdGetServerStatus);
            return command;
        }

        public static byte[] MakeGetConfigurartionCommand()
        {
            byte[] command = new byte[3];
            SetCommandHeaderBytes(command, RemoteConstants.RemoteCommands.CmdGetConfiguration);
            return command;
        }

        /// <summary>
        /// Encodes every session first to learn the total length, then copies them one after
        /// another behind a header of 100, 202 and the given code. No session count is written.
        /// Each session ends with its own zero terminator, and that is what lets GetTFTPSessionList
        /// split them again. With no sessions the message is just the three header bytes.
        /// </summary>
        public static byte[] MakeSessionListRequestedDataMessage(RemoteConstants.RemoteCommands command, IEnumerable<SessionInfo> sessions)
        {
            List<byte[]> allBytesList = new List<byte[]>();
            int additionalBytesCount = 0;
            foreach (var session in sessions)
            {
                byte[] sessionBytes = GetSessionBytes(session);
                allBytesList.Add(sessionBytes);
                additionalBytesCount += sessionBytes.Length;
            }

            const int sendCommandPrefix = 3;
            byte[] toSend = new byte[additionalBytesCount + sendCommandPrefix];
            toSend[0] = 100;
            toSend[1] = 202;
            toSend[2] = (byte)command;

            int position = sendCommandPrefix;
            foreach (var bytes in allBytesList)
            {
                Array.Copy(bytes, 0, toSend, position, bytes.Length);
                position += bytes.Length;
            }
            return toSend;
        }

        /// <summary>
        /// Reads sessions from offset 3 until position reaches the end of the array; each call to
        /// GetTftpSession moves position past one session's last terminator. Any failure inside
        /// becomes ArgumentException, and a header-only message gives an empty list.
        /// </summary>
        public static IEnumerable<SessionInfo> GetTFTPSessionList(byte[] data)
        {
            try
            {
                List<SessionInfo> sessions = new List<SessionInfo>();
                const int skipPrefixBytes = 3;
                int position = skipPrefixBytes;
                while (position < data.Length)
                {
                    sessions.Add(GetTftpSession(data, ref position));
                }
                return sessions;
            }
            catch
            {
                throw new ArgumentException(IncorrectCommandMessage);
            }
        }

        /// <summary>
        /// Reads one session right after the header and ignores any bytes after it, matching the
        /// single-session layout of MakeSessionUpdateMessage.
        /// </summary>
        public static SessionInfo GetTftpSessionFromMessage(byte[] messageBytes)
        {
            const int skipPrefixBytes = 3;
            int position = skipPrefixBytes;
            return GetTftpSession(messageBytes, ref position);
        }

        /// <summary>
        /// Serializes the settings with BinaryFormatter into memory, then copies the stream behind
        /// a 100, 202, CmdGetConfiguration header; GetServerSettingsInfo reads it back.
        /// </summary>
        public static byte[] MakeConfigurationRequestedDataMessage(TFTPServerSettingsInfo serverSettings)
        {
            IFormatter formatter = new BinaryFormatter();
            MemoryStream settingsStream = new MemoryStream();
            formatter.Serialize(settingsStream, serverSettings);
            // Rewinds the stream, which Serialize left at its end; without this, Read below would
            // copy nothing and the payload would stay all zeros.
            settingsStream.Position = 0;
            byte[] response = new byte[settingsStream.Length + 3];
            response[0] = 100;
            response[1] = 202;
            response[2] = (byte)RemoteConstants.RemoteCommands.CmdGetConfiguration;
            settingsStream.Read(response, 3, (int)settingsStream.Length);
            return response;
        }

        /// <summary>
        /// Same payload as the configuration reply, but marked as an update with 203 and the
        /// ConfigurationUpdate code.
        /// </summary>
        public static byte[] MakeConfigurationUpdateMessage(TFTPServerSettingsInfo serverSettings)
        {
            IFormatter formatter = new BinaryFormatter();
            MemoryStream settingsStream = new MemoryStream();
            formatter.Serialize(settingsStream, serverSettings);
            settingsStream.Position = 0;
            byte[] response = new byte[settingsStream.Length + 3];
            response[0] = 100;
            response[1] = 203;
            response[2] = (byte)RemoteConstants.UpdateType.ConfigurationUpdate;
            settingsStream.Read(response, 3, (int)settingsStream.Length);
            return response;
        }

        /// <summary>
        /// Deserializes the bytes after the header. The binder limits which types may be built. An
        /// unlisted type, a truncated stream or a root object that isn't TFTPServerSettingsInfo (a
        /// failing cast) all become ArgumentException.
        /// </summary>
        public static TFTPServerSettingsInfo GetServerSettingsInfo(byte[] data)
        {
            try
            {
                IFormatter formatter = new BinaryFormatter { Binder = new SettingsInfoBinder() };
                MemoryStream settingsStream = new MemoryStream(data, 3, data.Length - 3);
                TFTPServerSettingsInfo serverSettings = (TFTPServerSettingsInfo)formatter.Deserialize(settingsStream);
                return serverSettings;
            }
            catch
            {
                throw new ArgumentException(IncorrectCommandMessage);
            }
        }

        /// <summary>
        /// Lets a configuration message build only the types that a TFTPServerSettingsInfo holds.
        /// </summary>
        private sealed class SettingsInfoBinder : SerializationBinder
        {
            /// <summary>
            /// Types a TFTPServerSettingsInfo graph can contain, including the array and enum types
            /// used inside them; a new non-primitive field type must be added here, or reading the
            /// configuration fails.
            /// </summary>
            private static readonly Type[] AllowedTypes =
                {
                    typeof(TFTPServerSettingsInfo), typeof(List<IPPermission>), typeof(IPPermission), typeof(IPPermission[]),
                    typeof(IPAddress), typeof(System.Net.Sockets.AddressFamily), typeof(ushort[]), typeof(FileNamesConflictResolve),
                    typeof(FileTransferPermissions), typeof(LoggingDetailsLevel)
                };

            /// <summary>
            /// Looks a type up by its full name only and ignores the assembly name, so the assembly
            /// written in the stream doesn't have to match. Any name not in AllowedTypes throws,
            /// which aborts deserialization.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = AllowedTypes.FirstOrDefault(t => t.FullName == typeName);
                if (type == null)
                {
                    throw new SerializationException(IncorrectCommandMessage);
                }
                return type;
            }
        }

        /// <summary>
        /// Four bytes: the reply header for CmdGetServerStatus followed by the status value, read
        /// back by GetServerStatus.
        /// </summary>
        public static byte[] MakeServerStatusRequestedDataMessage(TFTPServerStatus status)
        {
            byte[] response = new byte[] { 100, 202, (byte)RemoteConstants.RemoteCommands.CmdGetServerStatus, (byte)status };
            return response;
        }

        /// <summary>
        /// Same four-byte shape as the status reply, with 203 and the StatusUpdate code, so
        /// GetServerStatus can decode either.
        /// </summary>
        public static byte[] MakeServerStatusUpdateMessage(TFTPServerStatus status)
        {
            byte[] command = new byte[] { 100, 203, (byte)RemoteConstants.UpdateType.StatusUpdate, (byte)status };
            return command;
        }

        /// <summary>
        /// Checks only the length and the value byte, not the header, which is why it serves both
        /// the reply and the update; values above 2 are refused.
        /// </summary>
        public static TFTPServerStatus GetServerStatus(byte[] data)
        {
            if (data.Length != 4 || data[3] > 2)
            {
                throw new ArgumentException(IncorrectCommandMessage);
            }

            return (TFTPServerStatus)data[3];
        }

        /// <summary>
        /// Wraps one session's fields behind 100, 203 and the update code;
        /// GetTftpSessionFromMessage reads it back.
        /// </summary>
        public static byte[] MakeSessionUpdateMessage(RemoteConstants.UpdateType updateType, SessionInfo tftpSession)
        {
            byte[] sessionBytes = GetSessionBytes(tftpSession);

            byte[] toSend = new byte[sessionBytes.Length + 3];
            toSend[0] = 100;
            toSend[1] = 203;
            toSend[2] = (byte)updateType;
            Array.Copy(sessionBytes, 0, toSend, 3, sessionBytes.Length);
            return toSend;
        }

        /// <summary>
        /// Field order here must match the order GetTftpSession reads: file name, address, port,
        /// file size, processed count, success flag ("1" or "0") and session type ("0" for
        /// download, "1" otherwise). ASCII encoding turns non-ASCII file name characters into '?'.
        /// A file name must hold no zero byte, since the zero marks a field's end.
        /// </summary>
        [Localizable(false)]
        public static byte[] GetSessionBytes(SessionInfo tftpSession)
        {
            string[] strings = new string[] { 
                tftpSession.FileName, 
                tftpSession.IpAddress.ToString(), 
                tftpSession.PortNumber.ToString(), 
                tftpSession.FileSize.ToString(), 
                tftpSession.Processed.ToString(),
                (tftpSession.IsSuccess ? "1" : "0"),
                (tftpSession.SessionType == TFTPSessionType.DownloadSession ? "0" : "1") };
            byte[] sessionBytes = GetByteArrayDividedByZero(strings, 0);
            return sessionBytes;
        }

        /// <summary>
        /// Reads the address text from position up to the next zero byte, trims it and parses it,
        /// then sets position just past that zero so the next field starts there. With no zero
        /// left, the text runs to the end of the array and position ends one past it, which still
        /// stops the callers' loops.
        /// </summary>
        private static IPAddress GetIPAddress(ref int position, byte[] data)
        {
            int nextBytePosition = GetNextZeroBytePosition(position, data);
            byte[] ipBytes = new byte[nextBytePosition - position];
            Array.Copy(data, position, ipBytes, 0, ipBytes.Length);
            string ipString = Encoding.ASCII.GetString(ipBytes).Trim();
            IPAddress ip = IPAddress.Parse(ipString);
            nextBytePosition++;//skip one byte
            position = nextBytePosition;
            return ip;
        }

        /// <summary>
        /// Writes the command header 100, 200 and the code; the array must already have room for at
        /// least three bytes.
        /// </summary>
        private static void SetCommandHeaderBytes(byte[] data, RemoteConstants.RemoteCommands command)
        {
            data[0] = 100;
            data[1] = 200;
            data[2] = (byte)command;
        }

        /// <summary>
        /// Returns the index of the first zero byte at or after position, or data.Length when there
        /// is none, so callers can treat the array end as a terminator.
        /// </summary>
        private static int GetNextZeroBytePosition(int position, byte[] data)
        {
            int nextBytePosition = position;
            for (; nextBytePosition < data.Length && data[nextBytePosition] > 0; nextBytePosition++)
            {
                //find zero char position
            }
            return nextBytePosition;
        }

        private static byte[] GetByteArrayDividedByZero(string[] strings, int skipInStart)
        {
            int allStringsLength = 0;
            List<byte[]> bytes = new List<byte[]>();
            foreach (var stringItem in strings)
            {
                byte[] stringBytes = Encoding.ASCII.GetBytes(stringItem);
                bytes.Add(stringBytes);
                allStringsLength += stringBytes.Length;
            }
            // The terminators are never written: a new array starts zeroed, and the copy loop
            // leaves one untouched byte after each string.
            byte[] itemBytes = new byte[allStringsLength + skipInStart + strings.Length];
            int position = skipInStart;
            foreach (var bytesItem in bytes)
            {
                Array.Copy(bytesItem, 0, itemBytes, position, bytesItem.Length);
                position += bytesItem.Length + 1;
            }
            return itemBytes;
        }

        /// <summary>
        /// Finds all seven terminators first, each search starting one past the previous, then
        /// decodes the field between each pair. The last field ends at sessionTypeEnd, and position
        /// is moved past it so a list parser resumes at the next session.
        /// </summary>
        [Localizable(false)]
        private static SessionInfo GetTftpSession(byte[] tftpSessionBytes, ref int position)
        {
            try
            {
                int fileNameEnd = GetNextZeroBytePosition(position, tftpSessionBytes);
                int ipAddressEnd = GetNextZeroBytePosition(fileNameEnd + 1, tftpSessionBytes);
                int portNumberEnd = GetNextZeroBytePosition(ipAddressEnd + 1, tftpSessionBytes);
                int fileSizeEnd = GetNextZeroBytePosition(portNumberEnd + 1, tftpSessionBytes);
                int processedSizeEnd = GetNextZeroBytePosition(fileSizeEnd + 1, tftpSessionBytes);
                int successEnd = GetNextZeroBytePosition(processedSizeEnd + 1, tftpSessionBytes);
                int sessionTypeEnd = GetNextZeroBytePosition(successEnd + 1, tftpSessionBytes);

                string fileName = Encoding.ASCII.GetString(tftpSessionBytes, position, fileNameEnd - position);
                string ipAddress = Encoding.ASCII.GetString(tftpSessionBytes, fileNameEnd + 1,
                                                            ipAddressEnd - fileNameEnd - 1);
                string portNumber = Encoding.ASCII.GetString(tftpSessionBytes, ipAddressEnd + 1,
                                                             portNumberEnd - ipAddressEnd - 1);
                string fileSize = Encoding.ASCII.GetString(tftpSessionBytes, portNumberEnd + 1,
                                                           fileSizeEnd - portNumberEnd - 1);
                string processedSize = Encoding.ASCII.GetString(tftpSessionBytes, fileSizeEnd + 1,
                                                           processedSizeEnd - fileSizeEnd - 1);
                string success = Encoding.ASCII.GetString(tftpSessionBytes, processedSizeEnd + 1,
                                                        successEnd - processedSizeEnd - 1);
                string sessionType = Encoding.ASCII.GetString(tftpSessionBytes, successEnd + 1,
                                                        sessionTypeEnd - successEnd - 1);

                position = sessionTypeEnd + 1;
                TFTPSessionType type;
                // Only "0" means download; any other text, including an empty field, is read as
                // upload.
                if (sessionType == "0")
                {
                    type = TFTPSessionType.DownloadSession;
                }
                else
                {
                    type = TFTPSessionType.UploadSession;
                }
                // Numbers go through Int64.Parse and Int32.Parse, so an empty or non-numeric field
                // throws here and ends in the ArgumentException below; IsSuccess is true only for
                // the text "1".
                SessionInfo session = new SessionInfo
                                             {
                                                 FileName = fileName,
                                                 FileSize = Int64.Parse(fileSize),
                                                 IpAddress = IPAddress.Parse(ipAddress),
                                                 PortNumber = Int32.Parse(portNumber),
                                                 Processed = Int64.Parse(processedSize),
                                                 IsSuccess = success == "1",
                                                 SessionType = type
                                             };
                return session;
            }
            catch (Exception ex)
            {
                // Records the underlying parse error through Trace before replacing it with the
                // shared ArgumentException, whose message doesn't say which field failed.
                Trace.TraceError(ex.Message);
                throw new ArgumentException(IncorrectCommandMessage);
            }
        }
    }
}
