/*
 * Per-session copy of server settings: timeout in seconds, anticipation window, block size, resend
 * count and the interface sessions bind to. The constructor reads these from an ITFTPServer and
 * leaves RootDirectory empty; MAXIMUM_BLOCK_SIZE caps negotiated block sizes.
 */
using System.Net;
using TFTPServer.Foundation.Definitions;

namespace TFTPServer.NetworkOperationsManager
{
    public struct TFTPServerSettings
    {
        public const int MaximumNumberOfPacketsToSend = 32767;
        public const int MAXIMUM_BLOCK_SIZE = 65464;

        public int TimeOut;
        public int AnticipationWindow;
        public int BlockSize;
        public int ResendCount;
        public string RootDirectory;
        public IPAddress Interface;

        public TFTPServerSettings(ITFTPServer server)
        {
            TimeOut = server.TimeOut;
            AnticipationWindow = server.AnticipationWindow;
            BlockSize = server.BlockSize;
            ResendCount = server.ResendCount;
            RootDirectory = string.Empty;
            Interface = server.Interface;
        }
    }
}
