/*
 * Contract for one transfer session that can be started and cancelled. It exposes the remote
 * address and port, status, direction, file name, processed count, file size and nullable start
 * and finish times, with property change notification.
 */
using System;
using System.Net;
using System.ComponentModel;

namespace TFTPServer.Foundation.Definitions
{
    public interface ITFTPSession : INotifyPropertyChanged
    {
        void Start();

        void Cancel();
        
        IPAddress IpAddress { get; }

        int PortNumber { get; }

        TFTPSessionStatus Status { get; }

        TFTPSessionType SessionType { get; }
        
        string FileName { get; }

        long Processed { get; }

        long FileSize { get; }

        DateTime? StartedTime { get; }

        DateTime? FinishedTime { get; }
    }
}
