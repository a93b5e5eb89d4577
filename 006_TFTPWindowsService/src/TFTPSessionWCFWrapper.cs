using System;
using System.ServiceModel;
using System.Net;
using System.Runtime.Serialization;
using TFTPServer.Foundation.Definitions;

namespace TFTPWindowsService
{
    /// <summary>
    /// Copy of TFTPSession class with WCF attributes
    /// </summary>
    [DataContract]
    public class TFTPSessionWCFWrapper
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="session">TFTP session that provide properties</param>
        public TFTPSessionWCFWrapper(TFTPServer.Foundation.Definitions.ITFTPSession session)
        {
            // Takes a snapshot of the session at construction; later changes to the session are
            // not reflected in this copy.
            this.IpAddress = session.IpAddress;
            PortNumber = session.PortNumber;
            Status = session.Status;
            SessionType = session.SessionType;
            FileName = session.FileName;
            // Processed and FileSize give progress; for example 512 of 2048 bytes processed is 25
            // percent. Processed alone has a public setter.
            Processed = session.Processed;
            FileSize = session.FileSize;
            StartedTime = session.StartedTime;
            FinishedTime = session.FinishedTime;
        }
        
        #region Properties

        /// <summary>
        /// Session's IP address
        /// </summary>
        [DataMember]
        public IPAddress IpAddress { get; private set; }

        /// <summary>
        /// Session's port number
        /// </summary>
        [DataMember]
        public int PortNumber { get; private set; }

        /// <summary>
        /// Session's status
        /// </summary>
        [DataMember]
        public TFTPSessionStatus Status { get; private set; }

        /// <summary>
        /// Session's transfer type.
        /// </summary>
        [DataMember]
        public TFTPSessionType SessionType { get; private set; }

        /// <summary>
        /// Session's file name
        /// </summary>
        [DataMember]
        public string FileName { get; private set; }
                
        /// <summary>
        /// Processed part of the file
        /// </summary>
        [DataMember]
        public long Processed { get; set; }

        /// <summary>
        /// File size
        /// </summary>
        [DataMember]
        public long FileSize { get; private set; }

        /// <summary>
        /// Session's start time
        /// </summary>
        [DataMember]
        public Nullable<DateTime> StartedTime { get; private set; }

        /// <summary>
        /// Session's finish time
        /// </summary>
        [DataMember]
        public Nullable<DateTime> FinishedTime { get; private set; }

        #endregion
    }
}
