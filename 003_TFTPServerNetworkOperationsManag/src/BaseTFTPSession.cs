/*
 * Drives one TFTP transfer over its own UDP socket, bound to the server interface with port 0 and
 * aimed at the client's endpoint. Start, under _locker, begins receiving datagrams into the
 * subclass's OnReceiveDatagramm, starts a progress timer and calls StartProcess. Subclasses send
 * through SendBlock or SendData and arm the receive timeout with StartTimer after each send. On
 * expiry the timeout handler resends through SendDatagramm up to ResendCount times, then sends an
 * error and fails the session. Finish tears down socket, file and timers, sets Status and raises
 * Finished; _locker guards the state shared by socket callbacks, timers and public calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using TFTPServer.Foundation.BaseObjects;
using TFTPServer.Foundation.Definitions;
using TFTPServer.NetworkOperationsManager.Properties;
using TFTPServer.NetworkOperationsManager.UDPDatagramms;

namespace TFTPServer.NetworkOperationsManager
{

    internal abstract class BaseTFTPSession : AbstractBaseTFTPSession
    {
        protected const int DefaultBlockSize = 512;
        protected const byte DatagramSeparator = 0;
        /// <summary>
        /// Milliseconds between progress checks by _notifyProcessedTimer.
        /// </summary>
        private const int NotifyProcessedPeriod = 1000;

        protected readonly ILogger _logger;
        protected readonly IFileManager _fileManager;

        protected readonly object _locker = new object();

        protected IPEndPoint _remoteEndpoint;
        private IPEndPoint _localEndPoint;

        protected UDPRequestDatagramm _initialDatagramm;
        protected TFTPServerSettings _tftpSettings;
        private readonly Timer _receiveTimeoutTimer;
        private readonly Timer _notifyProcessedTimer;
        private readonly UdpSocket _udpProcessor;

        protected Stream _fileStream;

        protected int _retryNumber;
        protected int _blockNumber;

        protected int _blockSize = 512;
        /// <summary>
        /// Receive timeout in seconds; StartTimer converts it to milliseconds.
        /// </summary>
        protected int _timeout = 10;

        protected bool _isExtendedMode;

        /// <summary>
        /// Processed value at the last PropertyChanged notification, so the timer raises the event
        /// only when progress has moved.
        /// </summary>
        private long _processedLastNotified;

        #region

        internal BaseTFTPSession(IPEndPoint endPoint, UDPRequestDatagramm initialDatagramm, TFTPServerSettings tftpServerSettings,
                                 IFileManager fileManager, ILogger logger)
        {
            Status = TFTPSessionStatus.Instantiated;
            _remoteEndpoint = endPoint;
          
            _initialDatagramm = initialDatagramm;
            _tftpSettings = tftpServerSettings;
            _fileManager = fileManager;
            _logger = logger;

            // Both timers start disarmed (Infinite due time); Start and StartTimer arm them.
            _receiveTimeoutTimer = new Timer(OnReceiveTimeoutTimer, this, Timeout.Infinite, Timeout.Infinite);
            _notifyProcessedTimer = new Timer(OnNotifyProcessedTimer, this, Timeout.Infinite, Timeout.Infinite);
            _localEndPoint = new IPEndPoint(tftpServerSettings.Interface, 0);
            _udpProcessor = new UdpSocket(_localEndPoint, _remoteEndpoint);
        }

        #endregion

        #region public methods

        public override void Start()
        {
            lock (_locker)
            {
                // Only the first Start from Instantiated does anything; later calls are ignored.
                if (Status != TFTPSessionStatus.Instantiated) return;
                IpAddress = _remoteEndpoint.Address;
                PortNumber = _remoteEndpoint.Port;
                StartedTime = DateTime.Now;
                _udpProcessor.BeginReceive(OnReceiveDatagramm);
                // Due time 0 runs the first progress check at once, then every
                // NotifyProcessedPeriod milliseconds.
                _notifyProcessedTimer.Change(0, NotifyProcessedPeriod);
                StartProcess();
            }
        }

        public override void Cancel()
        {
            lock (_locker)
            {
                // Cancel acts only on a running session; the client gets an error datagram before
                // the session finishes as Cancelled.
                if (Status != TFTPSessionStatus.Process) return;
                SendError(TFTPErrorCode.Unexpected, Resources.BaseTFTPSession_Cancel_Session_canceled);
                Finish(TFTPSessionStatus.Cancelled);
            }
        }

        public override long Processed
        {
            get { return _processed; }
            protected set { _processed = value; }
        }

        protected string SessionInforamtionLogMessage
        {
            get
            {
                string result = string.Format(Resources.BaseTFTPSessionSessionInforamtionLogMessageClientFileName,
                                              IpAddress, PortNumber, FileName);
                return result;
            }
        }

        protected void LogError(string message)
        {
            // The message always goes through string.Format, so literal braces in it must be
            // doubled even when there are no parameters.
            LogError(message, new object[0]);
        }

        protected void LogError(string message, object parameter)
        {
            LogError(message, new[] { parameter });
        }

        [Localizable(false)]
        protected void LogError(string message, params object[] parameters)
        {
            string descr = string.Format(message, parameters);
            string fullMessage = string.Format("{0} {1}", SessionInforamtionLogMessage, descr);
            _logger.AddError(fullMessage);
        }

        protected void LogInformation(string message)
        {
            LogInformation(message, new object[0]);
        }

        protected void LogInformation(string message, object parameter)
        {
            LogInformation(message, new[] { parameter });
        }

        [Localizable(false)]
        protected void LogInformation(string message, params object[] parameters)
        {
            string descr = string.Format(message, parameters);
            string fullMessage = string.Format("{0} {1}", SessionInforamtionLogMessage, descr);
            _logger.AddInformation(fullMessage);
        }

        #endregion

        #region private methods

        private void StopUdpProcessing()
        {
            _udpProcessor.Stop();
        }

        protected void StartTimer()
        {
            // One-shot timer: for example, _timeout 10 arms it for 10000 ms with no period, so
            // each send must call StartTimer again and each accepted reply should call StopTimer.
            int timeOut = _timeout * 1000;
            _receiveTimeoutTimer.Change(timeOut, Timeout.Infinite);
        }

        protected void StopTimer()
        {
            _receiveTimeoutTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        private void OnReceiveTimeoutTimer(object state)
        {
            lock (_locker)
            {
                // A tick that waited for the lock while the session finished has nothing to do.
                if (Status != TFTPSessionStatus.Process)
                    return;
                // Each expiry resends the pending data until ResendCount retries are used. The
                // download session resets _retryNumber when the client makes progress, so the
                // limit counts consecutive timeouts.
                if (_retryNumber < _tftpSettings.ResendCount)
                {
                    _retryNumber++;
                    LogInformation(Resources.BaseTFTPSession_OnReceiveTimeoutTimer_Retry_to_send_data__Block__0___Rerty_number__1_, 
                                   _blockNumber, _retryNumber);
                    SendDatagramm();
                }
                else
                {
                    LogError(Resources.BaseTFTPSessionOnTimerTimeoutOccurred);
                    SendError(TFTPErrorCode.NotDefined, Resources.BaseTFTPSessionOnTimerTimeoutOccurred);
                    Finish(TFTPSessionStatus.Failt);
                }
            }
        }

        private void OnNotifyProcessedTimer(object state)
        {
            if (_processedLastNotified != _processed)
            {
                OnPropertyChanged(ProcessedChangedArgs);
                _processedLastNotified = _processed;
            }
        }

        protected IEnumerable<Byte> GetBytesListFromString(string strToConvert)
        {
            var bytes = Encoding.ASCII.GetBytes(strToConvert);
            return new List<byte>(bytes);
        }

        protected void Finish(TFTPSessionStatus status)
        {
            // Monitor locks are reentrant, so Cancel, the timeout handler and the receive handlers
            // can call Finish while already holding _locker.
            lock (_locker)
            {
                try
                {
                    // Socket, file and timers are shut down before Status changes and Finished is
                    // raised, so handlers see a closed session. Any exception here is traced and
                    // logged rather than thrown to the caller.
                    StopUdpProcessing();
                    // A file that can't take its last buffered bytes (disk full) still lets the
                    // session finish.
                    try
                    {
                        if (_fileStream != null)
                            _fileStream.Close();
                    }
                    catch (IOException e)
                    {
                        Trace.TraceError(e.Message);
                    }
                    StopTimer();
                    _notifyProcessedTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    FinishedTime = DateTime.Now;
                    Status = status;
                    OnSessionFinished();
                }
                catch (Exception e)
                {
                    Trace.TraceError(e.Message);
                    _logger.AddError(Resources.BaseTFTPSessionFinishErrorInSessionFinishing);
                }
            }
        }

        protected void SetProcessingStatus()
        {
            Status = TFTPSessionStatus.Process;
            // Progress restarts at zero whenever processing starts.
            Processed = 0;
        }

        #endregion

        protected int InternalBlockNumber
        {
            // TFTP block numbers are 16 bits, so the running count wraps: _blockNumber 65537 gives
            // 1.
            get { return _blockNumber % 0x00010000; }
        }

        protected void SendData(Byte[] data)
        {
            // BlockNumber 0 marks a send that isn't part of a data window, such as an error or an
            // option acknowledgement.
            var block = new SendBlock {Data = data, EndPoint = _remoteEndpoint, BlockNumber = 0};
            _udpProcessor.Send(block);
        }

        protected void SendBlock(SendBlock block)
        {
            _udpProcessor.Send(block);
        }

        /// <summary>
        /// Called by Start while it holds _locker, after receiving has begun.
        /// </summary>
        protected abstract void StartProcess();

        protected abstract void SendDatagramm();


        protected abstract void OnReceiveDatagramm(SendBlock block);

        protected void SendError(TFTPErrorCode errorCode)
        {
            var errorDatagramm = new ERRORDatagramm(errorCode);
            SendData(errorDatagramm.GetDatagramBytes());
        }

        protected void SendError(TFTPErrorCode errorCode, string message)
        {
            var errorDatagramm = new ERRORDatagramm(errorCode, message);
            SendData(errorDatagramm.GetDatagramBytes());
        }

        #region Events

        public event EventHandler Finished;

        private void OnSessionFinished()
        {
            // Copying the handler to a local keeps an unsubscribe between the null check and the
            // call from causing a null invocation.
            EventHandler handler = Finished;

            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public event EventHandler Started;

        protected void OnSessionStarted()
        {
            EventHandler handler = Started;

            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        #endregion
    }
}
