/*
 * Holds a snapshot of a TFTP session's file, peer address, progress and type, either copied from
 * an ITFTPSession or filled property by property after the empty constructor.
 */
using System.Net;
using TFTPServer.Foundation.Definitions;

namespace TFTPServer.RemoteAgent
{
    public class SessionInfo
    {
        public SessionInfo(){}

        public SessionInfo(ITFTPSession tftpSession)
        {
            FileName = tftpSession.FileName;
            FileSize = tftpSession.FileSize;
            IpAddress = tftpSession.IpAddress;
            PortNumber = tftpSession.PortNumber;
            Processed = tftpSession.Processed;

            // Terminated counts as success along with Completed, and every other status gives
            // false.
            IsSuccess = tftpSession.Status == TFTPSessionStatus.Completed ||
                        tftpSession.Status == TFTPSessionStatus.Terminated;

            SessionType = tftpSession.SessionType;
        }

        public IPAddress IpAddress { get; set; }
        public int PortNumber { get; set; }
        public string FileName { get; set; }
        public long Processed { get; set; }
        public long FileSize { get; set; }
        public bool IsSuccess { get; set; }
        public TFTPSessionType SessionType { get; set; }

    }
}
