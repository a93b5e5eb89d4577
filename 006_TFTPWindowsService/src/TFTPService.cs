/*
 * Hosts a TFTP server inside a Windows service and keeps a connected remote UI, reached through
 * the static WCFService, informed of server status and sessions. OnStart registers singletons in
 * the shared container and resolves the logger, configuration manager, remote agent and server, in
 * that order, then watches the server's sessions and properties; the server runs at once unless
 * the first start argument is "UI", in which case it starts when a callback client subscribes.
 * There are two ways to stop: OnStop terminates the server, while custom command 0x80 stops it and
 * lets running sessions drain, and SessionsCollectionChanged calls Stop once none remain. The
 * flags _isPendingStop and _isOnStopping are shared by these handlers to decide whether a Stopped
 * status should end the whole service. SaveLog sends Info and Error messages to the event log and,
 * once it is resolved, to the logger.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Net.Sockets;
using System.ServiceProcess;
using System.Configuration.Install;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Threading;
using TFTPServer.Foundation.Definitions;
using TFTPServer.InfrastructureServices;
using TFTPServer.NetworkOperationsManager;
using TFTPWindowsService.Properties;
using TFTPServer.RemoteAgent;

namespace TFTPWindowsService
{
    internal class TFTPService : ServiceBase
    {
        #region [consts]

        /// <summary>
        /// Windows passes only custom command codes 128 to 255 to OnCustomCommand; 0x80 is 128, the
        /// lowest of them, and 0x81 is 129.
        /// </summary>
        private const int softStopServer = 0x00000080;
        private const int softStopServerCancel = 0x00000081;

        #endregion

        #region [fields]

        private IoCContainer _container;
        private ILogger _logger;
        private ITFTPServer _server;
        /// <summary>
        /// True while a soft stop or a termination is under way. It lets StartTFTPServer call Run
        /// whatever the status, makes the removal of the last session stop the service, and keeps
        /// ServerPropertyChanged from calling Stop.
        /// </summary>
        private bool _isPendingStop;
        /// <summary>
        /// Set by a first start argument of "UI"; the server then waits for a callback client
        /// instead of starting in OnStart.
        /// </summary>
        private bool _isStartedFromUI;
        /// <summary>
        /// Set when OnStop begins and never cleared, so a Stopped status raised while terminating
        /// does not make ServerPropertyChanged call Stop again.
        /// </summary>
        private bool _isOnStopping;
        private IContainer components;
        private EventLog eventLog;

        #endregion

        #region [constructor]

        public TFTPService()
        {
            try
            {
                InitializeComponent();

                // Replaces the EventLog created in InitializeComponent with the one ServiceHelper
                // supplies.
                eventLog = ServiceHelper.GetEventLog();
                eventLog.WriteEntry(Resources.TFTPService_TFTPService_TFTPService_constructed);

                // These are static events, so the handlers stay attached for as long as the
                // process runs, not just while the service is started.
                WCFService.OnCallbackClientSubscribed += WCFServiceOnCallbackClientSubscribed;
                WCFService.OnAllCallbackClientsUnsubscribed += WCFServiceOnAllCallbackClientsUnsubscribed;
            }
            catch (Exception ex)
            {
                eventLog.WriteEntry(Resources.TFTPService_TFTPService_TFTPService_constructor_error__ + ex);
                // The exception is logged with its full text, then wrapped with its message and
                // rethrown so the failure still reaches the caller.
                throw new Exception(Resources.TFTPService_TFTPService_TFTPService_constructor_error__ + ex.Message, ex);
            }
        }

        #endregion

        #region [service methods]

        protected override void OnStart(string[] args)
        {
            try
            {
                // Only the first argument is checked, and "UI" must match exactly, case included.
                if (args.Length > 0 && args[0] == "UI")
                {
                    _isStartedFromUI = true;
                }


                // Needed if work with UI in separate thread
                DispatcherHelper.Initialize();

                // The container must hold its registrations before InitializeEnvironment resolves
                // anything from it.
                InitializeContainer();

                // _server is assigned only inside InitializeEnvironment, so the subscriptions
                // below must come after this call.
                InitializeEnvironment();
                _server.Sessions.CollectionChanged += SessionsCollectionChanged;
                ((INotifyPropertyChanged)_server).PropertyChanged += ServerPropertyChanged;
                // Clears any pending drain left from an earlier run before the server is started
                // again.
                _isPendingStop = false;
                if (!_isStartedFromUI)
                {
                    // When started from the UI, WCFServiceOnCallbackClientSubscribed starts the
                    // server instead.
                    StartTFTPServer();
                }

            }
            catch (Exception ex)
            {
                var message = string.Format(Resources.TFTPService_OnStart_Exception_occured_in_TFTP_service_in_OnStart_, ex.Message);
                SaveLog(message, LogMessageType.Error);

                // The original exception is kept as the inner exception, so its stack trace is not
                // lost.
                throw new Exception(message, ex);
            }
        }

        protected override void OnStop()
        {
            _isOnStopping = true;
            try
            {
                // TerminateTFTPServer sets _isPendingStop; it is skipped when the server has
                // already stopped, for example after a completed soft stop.
                if (_server.Status != TFTPServerStatus.Stopped)
                {
                    TerminateTFTPServer();
                }
                // Registered as a singleton, so this is the same agent that InitializeEnvironment
                // gave the configuration manager.
                IRemoteAgent agent = _container.Resolve<IRemoteAgent>();
                agent.Stop();
                // Sent before StopWCFService, so clients learn the final status while the WCF
                // service still runs.
                WCFService.SendServerStatusChanged(TFTPServerStatus.Stopped.ToString());
                StopWCFService();

            }
            catch (Exception ex)
            {
                var message = string.Format(Resources.TFTPService_OnStop_Exception_occured_in_TFTP_service_in_OnStop_, ex.Message);
                SaveLog(message, LogMessageType.Error);

                throw new Exception(message, ex);
            }
            finally
            {
                // _logger is still null if OnStart failed before resolving it; otherwise the file
                // logging is ended even when stopping fails.
                if (_logger != null)
                {
                    _logger.EndSaveToFile();
                }
            }
        }

        protected override void OnPause()
        {
            // Pausing only logs; the TFTP server itself is neither paused nor stopped here.
            string mess = Resources.TFTPService_OnPause_Attempt_to_pause_service;
            SaveLog(mess, LogMessageType.Info);
            base.OnPause();
            mess = Resources.TFTPService_OnPause_Service_paused;
            SaveLog(mess, LogMessageType.Info);
        }

        protected override void OnContinue()
        {
            // As with pausing, continuing only logs and leaves the TFTP server as it is.
            string mess = Resources.TFTPService_OnContinue_Attempt_to_continue_service;
            SaveLog(mess, LogMessageType.Info);
            base.OnContinue();
            mess = Resources.TFTPService_OnContinue_Service_continued;
            SaveLog(mess, LogMessageType.Info);
        }

        protected override void OnCustomCommand(int command)
        {
            // Any other command code is ignored.
            switch (command)
            {
                case softStopServer:
                    // Does not stop the service at once; the service ends only when the last
                    // session has finished.
                    SoftStopTFTPServer();
                    break;
                case softStopServerCancel:
                    SaveLog(Resources.TFTPService_OnCustomCommand_Cancel_stop, LogMessageType.Info);
                    // Cleared after StartTFTPServer, which runs the server again while the drain
                    // is pending, so the last session's end no longer stops the service.
                    StartTFTPServer();
                    _isPendingStop = false;
                    break;
            }
        }

        #endregion

        #region [methods]

        private void StopWCFService()
        {
            try
            {
                // The WCF service is stopped first, then the configuration file watch that
                // InitializeEnvironment started.
                WCFService.StopWCFService();

                ServiceConfigurationManager configurationManager;
                try
                {
                    // Resolved by the concrete type, as in InitializeEnvironment, because
                    // StopWatchToConfigFile is called on it.
                    configurationManager = _container.Resolve<ServiceConfigurationManager>();
                    configurationManager.StopWatchToConfigFile();
                }
                catch (Exception ex)
                {
                    var exMessage = string.Format(Resources.TFTPService_InitializeEnvironment_, ex.Message);
                    SaveLog(exMessage, LogMessageType.Error);
                    // A failure here is logged and wrapped, then logged and wrapped again by the
                    // outer catch, so it gives two error entries.
                    throw new Exception(exMessage, ex);
                }

                string mess = Resources.TFTPService_StopWCFService_WCF_service_stoped;
                SaveLog(mess, LogMessageType.Info);
            }
            catch (Exception ex)
            {
                var exMessage = string.Format(Resources.TFTPService_StopWCFService_Exception_occured_in_TFTP_service_in_StopWCFService_, ex.Message);
                // Logging is guarded so that a failure while writing the log cannot replace the
                // exception being rethrown.
                try
                {
                    SaveLog(exMessage, LogMessageType.Error);
                }
                catch { }
                throw new Exception(exMessage, ex);
            }
        }

        private void SaveLog(string message, LogMessageType messType)
        {
            // The event log gets the bare message, while the logger gets it wrapped in the
            // resource format that marks it as a service report.
            var newMessage = string.Format(Resources.TFTPService_SaveLog_ServiceReport___0_, message);

            switch (messType)
            {
                case LogMessageType.Info:
                    eventLog.WriteEntry(message);
                    // _logger is null until InitializeEnvironment resolves it, so early errors,
                    // such as a failed logger resolve, reach only the event log.
                    if (_logger != null)
                        _logger.AddInformation(newMessage);
                    break;
                case LogMessageType.Error:
                    eventLog.WriteEntry(message);
                    if (_logger != null)
                        _logger.AddError(newMessage);
                    break;
                default:
                    break;
            }
        }

        private void WCFServiceOnCallbackClientSubscribed(object sender, EventArgs e)
        {
            // A running or paused server sends the new client its current status and, when
            // sessions exist, the whole session list as one Add change, each on a background task.
            if (_server.Status == TFTPServerStatus.Paused ||
               _server.Status == TFTPServerStatus.Running)
            {
                // The lambda reads _server.Status when the task runs, so it sends the status of
                // that moment.
                Task.Factory.StartNew(() => WCFService.SendServerStatusChanged(_server.Status.ToString()));
                if (_server.Sessions.Count != 0)
                {
                    var ev = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, _server.Sessions);
                    // Only sent: the sessions are already watched since they were added.
                    Task.Factory.StartNew(() => WCFService.SendSessionsCollectionChanged(ev));
                }
            }
            else if (_server.Status != TFTPServerStatus.Running &&
                     _server.Status != TFTPServerStatus.Paused)
            {
                // With the server stopped, a subscribing client starts it; this is how a service
                // started with "UI" begins serving.
                StartTFTPServer();
            }

            SaveLog(Resources.TFTPService_UI_Connected, LogMessageType.Info);
        }

        private void WCFServiceOnAllCallbackClientsUnsubscribed(object sender, EventArgs e)
        {
            // Only logged; the server keeps running with no client attached.
            SaveLog(Resources.TFTPService_WCFServiceOnAllCallbackClientsUnsubscribed_Client_disconnected, LogMessageType.Info);
        }

        private void SoftStopTFTPServer()
        {
            string mess = Resources.TFTPService_SoftStopTFTPServer_Soft_stopping_TFTP_server;
            SaveLog(mess, LogMessageType.Info);
            // Raised before Stop, so the Stopped status that Stop may cause is treated as part of
            // the drain.
            _isPendingStop = true;
            // Stop ends the server without ending running sessions, unlike Terminate in
            // TerminateTFTPServer.
            _server.Stop();
            // Running sessions finish, and SessionsCollectionChanged stops the service when the
            // session count reaches zero; with none running, the drain is already over.
            if (_server.Sessions.Count == 0)
            {
                // ServiceBase.Stop runs OnStop, which terminates the server only if it has not
                // already reached Stopped.
                Stop();
            }
        }

        private void TerminateTFTPServer()
        {
            string mess = Resources.TFTPService_TerminateTFTPServer_Terminating_TFTP_server;
            SaveLog(mess, LogMessageType.Info);
            // Set before Terminate so the Stopped status and session removals it raises are
            // handled as part of this stop.
            _isPendingStop = true;
            _server.Terminate();
            mess = Resources.TFTPService_TerminateTFTPServer_TFTP_server_terminated;
            SaveLog(mess, LogMessageType.Info);
        }

        private void StartTFTPServer()
        {
            string mess = Resources.TFTPService_StartTFTPServer_Starting_TFTP_server;
            SaveLog(mess, LogMessageType.Info);

            // Run is called when the server is stopped, paused or being drained; a server already
            // running is left alone.
            if (_server.Status == TFTPServerStatus.Stopped || _isPendingStop ||
                _server.Status == TFTPServerStatus.Paused)
            {
                try
                {
                    _server.Run();
                }
                catch (SocketException)
                {
                    mess = Resources.TFTPServer_Run_Port_is_busy__Server_can_not_be_started___;
                    WCFService.SendServerStatusChanged(TFTPServerStatus.Stopped.ToString());
                    SaveLog(mess, LogMessageType.Error);
                    Stop();
                }
                catch (Exception)
                {
                    mess = Resources.TFTPTool_Start_Error_starting_server_on_startup_;
                    WCFService.SendServerStatusChanged(TFTPServerStatus.Stopped.ToString());
                    SaveLog(mess, LogMessageType.Error);
                    Stop();
                }
            }
            // Checked after Run, whether or not Run was called, so calling this on a running
            // server still logs the start and resends Running.
            if (_server.Status == TFTPServerStatus.Running)
            {
                if (WCFService.IsClientConnected)
                {
                    WCFService.SendServerStatusChanged(TFTPServerStatus.Running.ToString());
                }
                mess = Resources.TFTPService_StartTFTPServer_TFTP_server_started;
                SaveLog(mess, LogMessageType.Info);
            }
        }

        private void InitializeContainer()
        {
            // IoCContainer.Instance is shared, so every registration below is seen by any code
            // that resolves from that instance.
            _container = IoCContainer.Instance;
            _container.RegisterAsSingleton<IConfigurationManager, ServiceConfigurationManager>();
            _container.RegisterAsSingleton<ILogger, WCFLogger>();
            _container.RegisterAsSingleton<ITFTPServer, TFTPServer.NetworkOperationsManager.TFTPServer>();
            _container.RegisterAsSingleton<IFileManager, FileManager>();
            _container.RegisterAsSingleton<ISecurityManager, SecurityManager>();
            _container.RegisterAsSingleton<IUdpSocketFactory, UdpSocketFactory>();
            _container.RegisterAsSingleton <IRemoteAgent, RemoteAgent>();

            // The container registers itself so that resolved types can ask for IIoCContainer.
            _container.RegisterInstance(typeof(IIoCContainer), _container);
        }

        private void InitializeEnvironment()
        {
            try
            {
                // The logger is resolved first so that failures in the later steps also reach it
                // through SaveLog.
                _logger = _container.Resolve<ILogger>();
            }
            catch (Exception ex)
            {
                var exMessage = string.Format(Resources.TFTPService_InitializeEnvironment_Error_in_logger_initialization___0_, ex.Message);
                SaveLog(exMessage, LogMessageType.Error);
                throw new Exception(exMessage, ex);
            }

            ServiceConfigurationManager configurationManager;
            // Each step has its own try, so the logged message names the stage that failed before
            // the exception is rethrown.
            try
            {
                configurationManager = _container.Resolve<ServiceConfigurationManager>();
                // The file watch starts before the settings are loaded and applied.
                configurationManager.StartWatchToConfigFile();
            }
            catch (Exception ex)
            {
                var exMessage = string.Format(Resources.TFTPService_InitializeEnvironment_, ex.Message);
                SaveLog(exMessage, LogMessageType.Error);
                throw new Exception(exMessage, ex);
            }

            try
            {
                configurationManager.LoadPersistingSettings();

            }
            catch (Exception ex)
            {
                var exMessage = string.Format(Resources.TFTPService_InitializeEnvironment_Error_on_InitializeEnvironment_on_configurationManager_LoadPersistingSettings______0_, ex.Message);
                SaveLog(exMessage, LogMessageType.Error);
                throw new Exception(exMessage, ex);
            }


            try
            {
                configurationManager.ApplySettings();
            }
            catch (Exception ex)
            {
                var exMessage = string.Format(Resources.TFTPService_InitializeEnvironment_Error_on_InitializeEnvironment_on_configurationManager_ApplySettings______0_, ex.Message);
                SaveLog(exMessage, LogMessageType.Error);
                throw new Exception(exMessage, ex);
            }

            try
            {
                IRemoteAgent agent = _container.Resolve<IRemoteAgent>();
                // Gives the remote agent the configuration manager that loaded and applied the
                // settings above.
                agent.ConfigurationManager = configurationManager;
            }
            catch (Exception ex)
            {
                var exMessage = string.Format(Resources.TFTPService_InitializeEnvironment_Error_on_remote_agent_initializing___0_, ex.Message);
                SaveLog(exMessage, LogMessageType.Error);
                throw new Exception(exMessage, ex);
            }

            try
            {
                // Resolved last; OnStart subscribes to this server's events right after this
                // method returns.
                _server = _container.Resolve<ITFTPServer>();
            }
            catch (Exception ex)
            {
                var exMessage = string.Format(Resources.TFTPService_InitializeEnvironment_, ex.Message);
                SaveLog(exMessage, LogMessageType.Error);
                throw new Exception(exMessage, ex);
            }
        }

        private void ServerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The whole handler runs only when a client is connected, so without one a Stopped
            // status does not stop the service here.
            if (WCFService.IsClientConnected)
            {
                try
                {
                    if (e.PropertyName == "Status" && _server.Status == TFTPServerStatus.Paused)
                    {
                        Task.Factory.StartNew(() => WCFService.SendServerStatusChanged(TFTPServerStatus.Paused.ToString()));
                    }

                    // A Stopped status that neither OnStop nor a pending drain asked for ends the
                    // whole service.
                    if (e.PropertyName == "Status" &&
                        _server.Status == TFTPServerStatus.Stopped && !_isOnStopping && !_isPendingStop)
                    {
                        Stop();
                    }
                }
                catch (Exception ex)
                {
                    var exMessage = string.Format(Resources.TFTPService_SendSaveLogEventToClient_Exception_occured_in_TFTPServer_Server_PropertyChanged___0_, ex.Message);
                    SaveLog(exMessage, LogMessageType.Error);
                    throw new Exception(exMessage, ex);
                }
            }
        }

        private void SessionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                if (WCFService.IsClientConnected)
                {
                    // The same event arguments are forwarded to the client on a background task,
                    // while the handling below continues on the calling thread.
                    Task.Factory.StartNew(()=>WCFService.SendSessionsCollectionChanged(e));
                }

                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        // Each new session is watched so that changes to its Processed property
                        // reach the client through TFTPSessionProcessedChanged.
                        foreach (object session in e.NewItems)
                        {
                            ((INotifyPropertyChanged)(ITFTPSession)session).PropertyChanged +=
                                TFTPSessionProcessedChanged;
                        }
                        break;

                    case NotifyCollectionChangedAction.Remove:
                        foreach (object session in e.OldItems)
                        {
                            ((INotifyPropertyChanged)(ITFTPSession)session).PropertyChanged -=
                                TFTPSessionProcessedChanged;
                            // During a drain the service ends once the last session is gone; with
                            // three sessions at the soft stop, removals leave 2, 1 and 0, and only
                            // the third calls Stop.
                            if (_isPendingStop && _server.Sessions.Count == 0)
                            {
                                Stop();
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                var exMessage = string.Format(Resources.TFTPService_SessionsCollectionChanged_Exception_occured_in_TFTPServer_Sessions_CollectionChanged___0_, ex.Message);
                SaveLog(exMessage, LogMessageType.Error);
                throw new Exception(exMessage, ex);
            }
        }

        [Localizable(false)]
        private void TFTPSessionProcessedChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // The property name is compared ignoring case, and the sender is the session whose
                // Processed value changed.
                if (WCFService.IsClientConnected && string.Equals(e.PropertyName, "Processed", StringComparison.InvariantCultureIgnoreCase))
                {
                    Task.Factory.StartNew(() =>
                        WCFService.SendSessionStateChanged((ITFTPSession)sender));
                }
            }
            catch (Exception ex)
            {
                // Unlike the other handlers, errors here are only logged and not rethrown.
                SaveLog(ex.ToString(), LogMessageType.Error);
            }
        }
        #endregion

        #region Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.eventLog = new System.Diagnostics.EventLog();
            ((System.ComponentModel.ISupportInitialize)(this.eventLog)).BeginInit();
            // 
            // TFTPService
            // 
            this.ServiceName = "TFTPService";
            ((System.ComponentModel.ISupportInitialize)(this.eventLog)).EndInit();

        }

        #endregion
    }
}
