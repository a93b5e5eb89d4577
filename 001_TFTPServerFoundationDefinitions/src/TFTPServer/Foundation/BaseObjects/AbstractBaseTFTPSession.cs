/*
 * Base session that keeps each ITFTPSession property in a backing field and raises PropertyChanged
 * only when a protected setter receives a different value. Derived classes must implement Start
 * and Cancel and can change state only through these protected setters or the protected _processed
 * field. Event argument objects are built once, statically, and are reused by every instance on
 * each change.
 */
using System;
using System.Net;
using System.ComponentModel;
using TFTPServer.Foundation.Definitions;

namespace TFTPServer.Foundation.BaseObjects
{
    public abstract class AbstractBaseTFTPSession : ObservableObject, ITFTPSession
    {
        #region fields

        private IPAddress _ipAddress;
        private int _portNumber;
        private TFTPSessionStatus _status;
        /// <summary>
        /// This field is protected, unlike the others, so a derived class can change the count
        /// without going through Processed's setter; doing that raises no event unless the class
        /// raises ProcessedChangedArgs itself.
        /// </summary>
        protected long _processed;
        private long _fileSize;
        private string _fileName;
        private DateTime? _startedTime;
        private DateTime? _finishedTime;

        #region PropertyChanged EventArgs

        /// <summary>
        /// CreateArgs receives a selector for the matching ITFTPSession property; the result is
        /// shared by all instances, so no args object is allocated per change.
        /// </summary>
        private static readonly PropertyChangedEventArgs IpAddressChangedArgs = PropertyHelper.CreateArgs<ITFTPSession>(x => x.IpAddress);
        private static readonly PropertyChangedEventArgs PortNumberChangedArgs = PropertyHelper.CreateArgs<ITFTPSession>(x => x.PortNumber);
        private static readonly PropertyChangedEventArgs StatusChangedArgs = PropertyHelper.CreateArgs<ITFTPSession>(x => x.Status);
        protected static readonly PropertyChangedEventArgs ProcessedChangedArgs = PropertyHelper.CreateArgs<ITFTPSession>(x => x.Processed);
        private static readonly PropertyChangedEventArgs FileSizeChangedArgs = PropertyHelper.CreateArgs<ITFTPSession>(x => x.FileSize);
        private static readonly PropertyChangedEventArgs FileNameChangedArgs = PropertyHelper.CreateArgs<ITFTPSession>(x => x.FileName);
        private static readonly PropertyChangedEventArgs StartedTimeChangedArgs = PropertyHelper.CreateArgs<ITFTPSession>(x => x.StartedTime);
        private static readonly PropertyChangedEventArgs FinishedTimeChangeArgs = PropertyHelper.CreateArgs<ITFTPSession>(x => x.FinishedTime);

        #endregion

        #endregion

        public abstract void Start();

        public abstract void Cancel();

        /// <summary>
        /// Unlike the other properties, it is virtual and its setter raises no PropertyChanged, so
        /// listeners are not told when the session type changes.
        /// </summary>
        public virtual TFTPSessionType SessionType { get; protected set; }

        public IPAddress IpAddress
        {
            get { return _ipAddress; }
            protected set
            {
                // IPAddress has no == overload, so this compares references: a different object
                // that holds the same address still replaces the field and raises the event.
                if (_ipAddress != value)
                {
                    _ipAddress = value;

                    OnPropertyChanged(IpAddressChangedArgs);
                }
            }
        }

        public int PortNumber
        {
            get { return _portNumber; }
            protected set
            {
                if (_portNumber != value)
                {
                    _portNumber = value;

                    OnPropertyChanged(PortNumberChangedArgs);
                }
            }
        }

        public TFTPSessionStatus Status
        {
            get { return _status; }
            protected set
            {
                // The guard stops repeated assignments from firing extra events; for example,
                // setting Processing twice raises one notification.
                if (_status != value)
                {
                    _status = value;

                    OnPropertyChanged(StatusChangedArgs);
                }
            }
        }

        /// <summary>
        /// Used in both scenarios, uploads and downloads.
        /// </summary>
        public virtual long Processed 
        {
            get { return _processed; }
            // Processed is virtual, so an override replaces this setter and must raise
            // ProcessedChangedArgs itself for listeners to see the change.
            protected set
            {
                if (_processed != value)
                {
                    _processed = value;

                    OnPropertyChanged(ProcessedChangedArgs);
                }
            }
        }

        public long FileSize 
        {
            get { return _fileSize; }
            protected set 
            {
                if (_fileSize != value)
                {
                    _fileSize = value;

                    OnPropertyChanged(FileSizeChangedArgs);
                }
            }
        }

        public string FileName 
        {
            get { return _fileName; }
            protected set
            {
                // String != compares contents, so an equal string from another object raises no
                // event, while changing from null to a name raises one.
                if (_fileName != value)
                {
                    _fileName = value;

                    OnPropertyChanged(FileNameChangedArgs);
                }
            }
        }

        public DateTime? StartedTime 
        {
            get { return _startedTime; }
            protected set
            {
                // This compares through the getter, which returns _startedTime, so the result
                // matches a field comparison; null and any value count as different, so clearing a
                // set time raises the event.
                if (StartedTime != value)
                {
                    _startedTime = value;

                    OnPropertyChanged(StartedTimeChangedArgs);
                }
            }
        }

        public DateTime? FinishedTime 
        {
            get { return _finishedTime; }
            protected set
            {
                if (FinishedTime != value)
                {
                    _finishedTime = value;

                    OnPropertyChanged(FinishedTimeChangeArgs);
                }
            }
        }
    }
}
