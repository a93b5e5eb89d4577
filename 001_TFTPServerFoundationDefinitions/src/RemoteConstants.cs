/*
 * Fixes the byte values of the remote-control protocol that the remote agent and remote managers
 * share. Every enum is byte-based, so each value fills exactly one byte of a message. Commands run
 * in order from 1 (CmdStartSession) to 18 (CmdGetConfiguration), and the reply kinds sit apart at
 * 201 to 204, so a second byte is never both a command and a reply. The later members of each enum
 * are second names for these values, not new ones.
 */
namespace TFTPServer.Foundation.Definitions
{
    /// <summary>
    /// Bytes of the remote-control protocol. Every message starts with FirstConstantByte; its
    /// second byte says what it is (a command, ActionConfirmed, SendRequestedData, SendUpdate or
    /// ErrorByte) and its third byte names the command or update type.
    /// </summary>
    public static class RemoteConstants
    {
        public const byte FirstConstantByte = 100;
        public const byte ErrorByte = 204;

        /// <summary>
        /// Each alias shares its value with a Cmd name, so turning a value back into text with
        /// Enum.ToString may give either name.
        /// </summary>
        public enum RemoteCommands : byte
        {
            None = 0,
            CmdStartSession,
            CmdEndSession,
            CmdStartSever,
            CmdStopServer,
            CmdSetPort,
            CmdSetTransferPermission,
            CmdAddIpPermissions,
            CmdRemoveIpPermissions,
            CmdSetRootFolder,
            CmdSetFileConflictResolving,
            CmdSetTimeout,
            CmdSetMaximumRetransmit,
            CmdSetLoggerMode,
            CmdSetDirTxtMode,
            CmdGetActiveDownloads,
            CmdGetActiveUploads,
            CmdGetServerStatus,
            CmdGetConfiguration,
            ActionConfirmed = 201,
            SendRequestedData = 202,
            SendUpdate = 203,
            /// <summary>
            /// ErrorOccured is 204, the same as ErrorByte, so an error reply's second byte matches
            /// both.
            /// </summary>
            ErrorOccured = ErrorByte,
            SubscribeForUpdates = CmdStartSession,
            UnsubscribeForUpdates = CmdEndSession,
            StartTftpServer = CmdStartSever,
            StopTftpServer = CmdStopServer,
            SetPort = CmdSetPort,
            SetTransferPermissions = CmdSetTransferPermission,
            AddIPPermission = CmdAddIpPermissions,
            RemoveIPPermission = CmdRemoveIpPermissions,
            SetRootFolder = CmdSetRootFolder,
            SetFileConflictResolving = CmdSetFileConflictResolving,
            SetTimeOut = CmdSetTimeout,
            SetMaximumRetransmit = CmdSetMaximumRetransmit,
            SetLoggerMode = CmdSetLoggerMode,
            SetDirFileMode = CmdSetDirTxtMode,
            GetActiveDownloads = CmdGetActiveDownloads,
            QueryActiveDownloads = CmdGetActiveDownloads,
            GetActiveUploads = CmdGetActiveUploads,
            QueryActiveUploads = CmdGetActiveUploads,
            GetServerStatus = CmdGetServerStatus,
            QueryServerStatus = CmdGetServerStatus,
            GetServerSettings = CmdGetConfiguration,
            QueryConfiguration = CmdGetConfiguration
        }

        /// <summary>
        /// Sent after ErrorByte and numbered from 1: UnknownError is 1 and UnknownSource is 5.
        /// </summary>
        public enum ErrorCodes : byte
        {
            UnknownError = 1,
            ConnectionForbidden,
            InvalidCommand,
            CommandFormatWrong,
            UnknownSource
        }

        /// <summary>
        /// Numbered as UpdateCodes in the remote agent.
        /// </summary>
        public enum UpdateType : byte
        {
            /// <summary>
            /// The second names below reuse 1 to 4; for example, StatusUpdate and ServerStatus are
            /// both 4.
            /// </summary>
            ServerSettings = 1,
            SessionStarted,
            SessionFinished,
            ServerStatus,
            ConfigurationUpdate = ServerSettings,
            NewSessionStarted = SessionStarted,
            SessionEnded = SessionFinished,
            StatusUpdate = ServerStatus
        }
    }
}
