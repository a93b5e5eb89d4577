using System.Collections.Generic;
using System.Net;

namespace TFTPServer.Foundation.Definitions
{
    /// <summary>
    /// Client side of remote control: each Set and Get call sends a command to the server at
    /// ServerIP and ServerPort.
    /// </summary>
    public interface IRemoteManager
    {
        void Start();
        void Stop();
        IPAddress Interface { get; }
        int Port { get; }
        IPAddress ServerIP { get; }
        int ServerPort { get; }
        /// <summary>
        /// Interval of time in seconds in which socket should wait for a data or acknowledgment packet, 
        /// before assuming that the packet has been lost.
        /// </summary>
        int Timeout { get; set; }
        /// <summary>
        /// Maximum number of times a packet is resent before the transfer is given up.
        /// </summary>
        int Retrasmit { get; set; }

        /// <summary>
        /// Open a session before sending any commands and close it with EndSession.
        /// </summary>
        void StartSession();
        void SetPort(int port);
        void SetTransferPermissions(FileTransferPermissions fileTransferPermissions);
        void AddIPPermissions(IEnumerable<IPPermission> permissions);
        void RemoveIPPermissions(IEnumerable<IPPermission> permissions);
        void SetRootFolder(string folder);
        void SetFileConfliceResolveWay(FileNamesConflictResolve way);
        void SetTimeout(int timeout);
        void SetMaxRetransmit(int retransmit);
        void SetLoggerMode(LoggingDetailsLevel level);
        void SetAllowDirTxt(bool isAllow);
        /// <summary>
        /// These Get methods return nothing; their replies arrive asynchronously through the data
        /// callbacks.
        /// </summary>
        void GetDownloadSessions();
        void GetUploadsSessions();
        void GetServerStatus();
        void GetConfiguration();
        /// <summary>
        /// Subscribes to status updates pushed by the server, delivered through UpdateCallback.
        /// </summary>
        void StartWaitForServerUpdates();
        void EndSession();
    }
}
