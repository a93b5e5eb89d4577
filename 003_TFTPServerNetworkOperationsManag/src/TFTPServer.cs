using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using TFTPServer.Foundation.BaseObjects;
using TFTPServer.Foundation.Definitions;
using TFTPServer.NetworkOperationsManager.Properties;
using TFTPServer.NetworkOperationsManager.UDPDatagramms;

namespace TFTPServer.NetworkOperationsManager
{
    public class TFTPServer : ObservableObject, ITFTPServer
    {
        private TFTPServerStatus _serverStatus = TFTPServerStatus.Stopped;
        private int _anticipationWindow;
        private int _serverPort = 69;
        private IPAddress _interface = IPAddress.Any;
        private int _timeOut = 10;
        private int _blockSize = 512;
        private int _resendCount = 5;

        private UdpSocket _listener;
        private IPEndPoint _localEnd;
        private readonly ILogger _logger;
        private readonly ISecurityManager _securityManager;
        private readonly IFileManager _fileManager;
        private readonly object _locker = new object();
        /// <summary>
        /// Sessions are added and removed from socket callbacks; this collection type presumably
        /// raises its change events on the owning dispatcher.
        /// </summary>
        private readonly ObservableCollection<ITFTPSession> _sessions = new DispatcheredObservableCollection<ITFTPSession>();
        private bool _isRestart;

        #region TFTPStatus event
        public event EventHandler OnTFTPStatusChanged;

        protected virtual void RaiseTFTPStatusChanged()
        {
            var handler = OnTFTPStatusChanged;
            if (handler != null)
                handler(this, new EventArgs());
        }
        #endregion

        public TFTPServer(IFileManager fileManager, ILogger logger, ISecurityManager securityManager)
        {
            _logger = logger;
            _securityManager = securityManager;
            _fileManager = fileManager;
            // Subscribed once for the server's lifetime, so a Stop with active sessions can finish
            // after the last session is removed.
            Sessions.CollectionChanged += PendingStopSessionsCollectionChanged;
        }

        /// <summary>
        /// Starts listener for new connections.
        /// </summary>
        private void ListenForConnections()
        {
            try
            {
                _listener.BeginReceive(OnReceive);
            }
            catch(Exception ex)
            {
                _logger.AddError(Resources.TFTPServer_ListenForConnections_Exception_in_Listener__ + ex.Message);
                Status = TFTPServerStatus.Stopping;
            }
        }

        /// <summary>
        /// Callback which can be received if client connected with TFTP server.
        /// Processes received datagramm and starts new session, if necessary.
        /// </summary>
        /// <param name="block">A block.</param>
        private void OnReceive(SendBlock block)
        {
            // Datagrams that arrive while stopping or stopped are dropped, as are those without an
            // IP endpoint, so no new session starts after Stop.
            if (Status == TFTPServerStatus.Listening && block.EndPoint is IPEndPoint)
                {
                    var receivedBytes = block.Data;
                    var remoteEnd = (block.EndPoint as IPEndPoint);

                    _logger.AddInformation(
                        string.Format(Resources.TFTPServer_OnReceive_, remoteEnd.Address, remoteEnd.Port));
                    // Only the first datagram from a client passes through here; ACK, DATA and
                    // ERROR without a session are only logged, and later traffic is handled by the
                    // session itself.
                    var datagramm = UDPDatagrammParser.Parse(receivedBytes);
                    ProcessFirstDatagramm(datagramm, remoteEnd);
                }
        }

        /// <summary>
        /// Processes the first datagramm.
        /// </summary>
        /// <param name="datagramm">The datagramm.</param>
        /// <param name="remoteEnd">The remote end.</param>
        private void ProcessFirstDatagramm(UDPDatagramm datagramm, IPEndPoint remoteEnd)
        {
            switch (datagramm.Opcode)
            {
                case TFTPOpcodes.RRQ:
                    StartDownloadSession(datagramm, remoteEnd);
                    break;
                case TFTPOpcodes.WRQ:
                    StartUploadSession(datagramm, remoteEnd);
                    break;
                case TFTPOpcodes.ACK:
                    _logger.AddInformation(Resources.TFTPServer_ProcessFirstDatagramm_ACK_datagramm_received);
                    break;
                case TFTPOpcodes.DATA:
                    _logger.AddInformation(Resources.TFTPServer_ProcessFirstDatagramm_DATA_datagramm_received);
                    break;
                default:
                    _logger.AddInformation(Resources.TFTPServer_ProcessFirstDatagramm_ERROR_or_unknown_datagramm_received);
                    break;
            }
        }

        /// <summary>
        /// Starts the upload session.
        /// </summary>
        /// <param name="datagramm">The datagramm.</param>
        /// <param name="remoteEnd">The remote end.</param>
        private void StartUploadSession(UDPDatagramm datagramm, IPEndPoint remoteEnd)
        {
            // With no security manager every address may upload; the check runs before any session
            // object is created, so a refused client never appears in Sessions.
            if (_securityManager != null)
            {
                if (!_securityManager.CanUpload(remoteEnd.Address))
                {
                    var message = string.Format(Resources.TFTPServer_StartUploadSession_Upload_request_from__0___Forbidden_due_to_security_rules_, remoteEnd.Address);
                    _logger.AddInformation(message);
                    SendErrorDatagram(remoteEnd, message);
                    return;
                }
            }

            // Each session gets settings built from the current property values, so changing
            // TimeOut, BlockSize and the rest affects only sessions started afterwards.
            var settings = new TFTPServerSettings(this);
            var uploadSession = new TFTPUploadSession(remoteEnd, datagramm, _fileManager, _logger, settings);

            uploadSession.Started += SessionStarted;
            uploadSession.Finished += SessionFinished;

            // The session is added to Sessions only when it raises Started, not here; a session
            // that fails before Started is never tracked.
            uploadSession.Start();
        }

        /// <summary>
        /// Starts the download session.
        /// </summary>
        /// <param name="datagramm">The datagramm.</param>
        /// <param name="remoteEnd">The remote end.</param>
        private void StartDownloadSession(UDPDatagramm datagramm, IPEndPoint remoteEnd)
        {
            // With no security manager every address may download; a refused request gets an
            // access-violation ERROR datagram and no session.
            if (_securityManager != null)
            {
                if (!_securityManager.CanDownload(remoteEnd.Address))
                {
                    var message = string.Format(
                        Resources.TFTPServer_StartDownloadSession_Download_request_from__0___Forbidden_due_to_security_rules_,
                        remoteEnd.Address);
                    _logger.AddInformation(message);
                    SendErrorDatagram(remoteEnd, message);
                    return;
                }
            }

            var settings = new TFTPServerSettings(this);
            var downloadSession = new TFTPDownloadSession(remoteEnd, datagramm, settings, _fileManager, _logger);

            downloadSession.Started += SessionStarted;
            downloadSession.Finished += SessionFinished;

            downloadSession.Start();
        }

        /// <summary>
        /// Sends the error datagram to client if download or upload is forbidden by security rules.
        /// </summary>
        /// <param name="remoteEnd">The remote end.</param>
        /// <param name="message">The message.</param>
        private void SendErrorDatagram(IPEndPoint remoteEnd, string message)
        {
            ERRORDatagramm errorDatagramm = new ERRORDatagramm(TFTPErrorCode.AccessViolation,
                                                               message);
            byte[] errorDatagrammByte = errorDatagramm.GetDatagramBytes();
            SendBlock sendBlock = new SendBlock
                                  {
                                      Data = errorDatagrammByte,
                                      EndPoint = remoteEnd,
                                      BlockNumber = 0
                                  };

            // The error is sent through the listening socket, so the client sees it come from the
            // server port, with block number 0.
            _listener.Send(sendBlock);
        }

        /// <summary>
        /// Invoked when session is finished. Removes finished session from collection of active sessions.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see><cref>EventArgs</cref></see> instance containing the event data.</param>
        private void SessionFinished(object sender, EventArgs e)
        {
            // Add and remove share _locker with Run, Stop and Terminate, so a session cannot be
            // added or removed while the state is changing.
            lock(_locker)
            {
                if (sender is BaseTFTPSession)
                {
                    var session = sender as BaseTFTPSession;
                    // Removing the session raises CollectionChanged, which may complete a pending
                    // stop through PendingStopSessionsCollectionChanged.
                    Sessions.Remove(session);
                    // Handlers are detached so the server holds no reference to the finished
                    // session through its events.
                    session.Finished -= SessionFinished;
                    session.Started -= SessionStarted;
                }
            }
        }

        /// <summary>
        /// Invoked when session is started. Adds session to list of active sessions.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void SessionStarted(object sender, EventArgs e)
        {
            lock(_locker)
            {
                if (sender is BaseTFTPSession)
                {
                    var session = sender as BaseTFTPSession;
                    Sessions.Add(session);
                }   
            }
        }

        /// <summary>
        /// Starts if TFTP server is not listening and listens for connections.
        /// </summary>
        public void Run()
        {
            try
            {
                lock (_locker)
                {
                    // During a restart Stop leaves Status at Listening, so this early return is
                    // skipped only when _isRestart is set; a plain second Run call on a listening
                    // server does nothing.
                    if (Status == TFTPServerStatus.Listening && !_isRestart)
                        return;
                    _localEnd = new IPEndPoint(_interface, _serverPort);
                    _listener = new UdpSocket(_localEnd, null);

                    // The receive is started before Status becomes Listening; a failure here sets
                    // Status to Stopping, and the next line then overwrites it with Listening.
                    ListenForConnections();
                    Status = TFTPServerStatus.Listening;

                    var mess = string.Format(Resources.TFTPServer_Run_Server_started____Interface__Port,
                                             Interface,
                                             ListenPort);
                    _logger.AddInformation(mess);
                }
            }
            catch (Exception)
            {
                // Cleared before Stop so that Stop takes its normal path: it moves to Stopping or
                // Stopped instead of leaving Status at Listening after a failed bind.
                _isRestart = false;
                Stop();
                // The original exception is rethrown, so Restart can log a SocketException as a
                // busy port and anything else as an unexpected error.
                throw;
            }
            finally
            {
                _isRestart = false;
            }
        }

        /// <summary>
        /// Puts server in stopping state. Server is waiting while all active sessions will be finished.
        /// </summary>
        public void Stop()
        {
            // Only a listening server can be stopped; calling Stop while Stopping or Stopped does
            // nothing.
            lock(_locker)
            {
                if (Status != TFTPServerStatus.Listening)
                    return;

                if (_listener != null)
                {
                    _listener.Stop();
                    _listener = null;
                }

                // While _isRestart is set neither branch runs, so Status stays Listening and no
                // stop message is logged; Run then rebinds at once instead of waiting for sessions
                // to drain.
                if (Sessions.Count > 0 && !_isRestart)
                { 
                    Status = TFTPServerStatus.Stopping;
                    _logger.AddInformation(Resources.TFTPServer_Stop_Server_is_waiting_for_all_active_transmissions_will_be_closed_);
                }
                else if(!_isRestart)
                {
                    Status = TFTPServerStatus.Stopped;
                    _logger.AddInformation(Resources.TFTPServer_Stop_Server_stopped);
                }
            }
        }

        /// <summary>
        /// Restarts this instance.
        /// </summary>
        public void Restart()
        {
            bool isServerRunned = Status == TFTPServerStatus.Listening;
            // Set before Stop so that Stop keeps Status at Listening and Run passes its early
            // return; Run clears the flag in its finally block whether it succeeds or throws. A
            // server that is not listening is left as it is, so a pending stop still completes.
            _isRestart = isServerRunned;
            if (isServerRunned)
            {
                try
                {
                    Stop();
                    Run();
                }
                catch (SocketException)
                {
                    _logger.AddError(Resources.TFTPServer_Run_Port_is_busy__Server_can_not_be_started___);
                }
                catch (Exception)
                {
                    _logger.AddError(Resources.TFTPServer_Restart_Unexpected_error_on_server_restarts);
                }
            }
        }

        /// <summary>
        /// When all current session will be finished and server is waiting them to finish - stops server.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void PendingStopSessionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Fires on every add or remove in Sessions; the switch to Stopped happens only when
            // the server was put in Stopping by Stop and the last session has just been removed. A
            // restart in progress suppresses it.
            if (Status == TFTPServerStatus.Stopping && Sessions.Count == 0 && !_isRestart)
            {
                Status = TFTPServerStatus.Stopped;
                _logger.AddInformation(Resources.TFTPServer_Stop_Server_stopped);
            }
        }

        /// <summary>
        /// Terminates the listener off and all active sessions.
        /// </summary>
        public void Terminate()
        {
            lock(_locker)
            {
                if (Status == TFTPServerStatus.Stopped)
                    return;
                // Status is set to Stopped before the sessions are cancelled, so the pending-stop
                // handler cannot report a second stop as they finish.
                Status = TFTPServerStatus.Stopped;

                if (_listener != null)
                {
                    _listener.Stop();
                    _listener = null;
                }
            }

            // Cancelled outside _locker: a finishing session holds its own lock while it takes
            // _locker to leave Sessions, so cancelling under _locker could deadlock with it.
            StopSessions();

            _logger.AddInformation(Resources.TFTPServer_Terminate_Trying_to_terminate_server);
            _logger.AddInformation(Resources.TFTPServer_Stop_Server_stopped);
        }

        /// <summary>
        /// Stops the sessions.
        /// </summary>
        private void StopSessions()
        {
            // Copied into a list first because cancelling a session can remove it from _sessions
            // during the loop. Only sessions with Active status are cancelled.
            List<ITFTPSession> activeSessions;
            lock (_locker)
                activeSessions = _sessions.Where(p => p.Status == TFTPSessionStatus.Active).ToList();

            foreach (var t in activeSessions)
                t.Cancel();
        }

        #region Properties [public] [get/set]

        #region Status

        public TFTPServerStatus Status
        {
            get { return _serverStatus; }
            private set
            {
                // The event is raised only on a real change, so setting the same status twice
                // notifies once.
                if (_serverStatus != value)
                {
                    _serverStatus = value;
                    OnPropertyChanged(StatusChangedArgs);
                    RaiseTFTPStatusChanged();
                }
            }
        }

        private static readonly PropertyChangedEventArgs StatusChangedArgs = Foundation.BaseObjects.PropertyHelper.CreateArgs<TFTPServer>(x => x.Status);

        #endregion Status

        #region Inreface

        /// <summary>
        /// Gets or sets the interface.
        /// </summary>
        /// <value>
        /// The interface.
        /// </value>
        public IPAddress Interface
        {
            get { return _interface; }
            set
            {
                if (_interface != value)
                {
                    // Assigning null binds to all interfaces; the new value is used only on the
                    // next Run or Restart.
                    _interface = (value != null) ? value : IPAddress.Any;
                    OnPropertyChanged(InterfaceChangedArgs);
                }
            }
        }

        private static readonly PropertyChangedEventArgs InterfaceChangedArgs =
            Foundation.BaseObjects.PropertyHelper.CreateArgs<TFTPServer>(x => x.Interface);

        #endregion Interface

        #region ServerPort

        /// <summary>
        /// Gets or sets the listen port.
        /// </summary>
        /// <value>
        /// The listen port.
        /// </value>
        public int ListenPort
        {
            get { return _serverPort; }
            set
            {
                if (_serverPort != value)
                {
                    // The port is read only in Run, so a change has no effect until the server is
                    // restarted.
                    _serverPort = value;
                    OnPropertyChanged(ListenPortChangedArgs);
                }
            }
        }

        private static readonly PropertyChangedEventArgs ListenPortChangedArgs =
            Foundation.BaseObjects.PropertyHelper.CreateArgs<TFTPServer>(x => x.ListenPort);

        #endregion ServerPort

        #region TimeOut

        /// <summary>
        /// Gets or sets the time out.
        /// </summary>
        /// <value>
        /// The time out.
        /// </value>
        public int TimeOut
        {
            get { return _timeOut; }
            set
            {
                if (_timeOut != value)
                {
                    _timeOut = value;
                    OnPropertyChanged(TimeOutChangedArgs);
                }
            }
        }

        private static readonly PropertyChangedEventArgs TimeOutChangedArgs =
            Foundation.BaseObjects.PropertyHelper.CreateArgs<TFTPServer>(x => x.TimeOut);

        #endregion TimeOut

        #region BlockSize

        public int BlockSize
        {
            get { return _blockSize; }
            set
            {
                if (_blockSize != value)
                {
                    _blockSize = value;
                    OnPropertyChanged(BlockSizeChangedArgs);
                }
            }
        }

        private static readonly PropertyChangedEventArgs BlockSizeChangedArgs =
            Foundation.BaseObjects.PropertyHelper.CreateArgs<TFTPServer>(x => x.BlockSize);

        #endregion BlockSize

        #region AnticipationWindow

        public int AnticipationWindow
        {
            get { return _anticipationWindow; }
            set
            {
                if (_anticipationWindow != value)
                {
                    _anticipationWindow = value;
                    OnPropertyChanged(AnticipationwindowChangedArgs);
                }
            }
        }

        private static readonly PropertyChangedEventArgs AnticipationwindowChangedArgs =
            Foundation.BaseObjects.PropertyHelper.CreateArgs<TFTPServer>(x => x.AnticipationWindow);

        #endregion AnticipationWindow

        #region ResendCount

        /// <summary>
        /// Gets or sets the resend count.
        /// </summary>
        /// <value>
        /// The resend count.
        /// </value>
        public int ResendCount
        {
            get { return _resendCount; }
            set
            {
                if (_resendCount != value)
                {
                    _resendCount = value;
                    OnPropertyChanged(ResendCountChangedArgs);
                }
            }
        }

        private static readonly PropertyChangedEventArgs ResendCountChangedArgs =
            Foundation.BaseObjects.PropertyHelper.CreateArgs<TFTPServer>(x => x.ResendCount);

        #endregion ResendCount

        #region Sessions

        /// <summary>
        /// Gets the sessions.
        /// </summary>
        /// <value>
        /// The sessions.
        /// </value>
        public ObservableCollection<ITFTPSession> Sessions
        {
            get { return _sessions; }
        }

        #endregion Sessions

        #endregion Properties [public] [get/set]
    }
}
