/*
 * Runs a UDP remote-control agent for a TFTP server: each datagram is checked against the allowed
 * sender addresses and the expected header, then dispatched by its command byte to handlers that
 * change settings, start or stop the server, or return status and session lists. Clients must
 * first send SubscribeForUpdates, which records their endpoint; every other command from an
 * unrecorded endpoint is refused. Setting commands write into the configuration manager's
 * ServerSettings, apply them, persist them and then acknowledge. Server status changes, session
 * additions and removals, and applied settings are pushed to all recorded subscribers whose
 * address is still allowed. Replies are either a three-byte acknowledgement echoing the command
 * code or a four-byte error message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Linq.Expressions;
using System.ComponentModel;
using System.Collections.Specialized;
using TFTPServer.Foundation;
using TFTPServer.Foundation.BaseObjects;
using TFTPServer.Foundation.Definitions;
using RemoteConstants = TFTPServer.Foundation.Definitions.RemoteConstants;

namespace TFTPServer.RemoteAgent
{
    /// <summary>
    /// Only ConfigurationChanged is numbered explicitly, so the following members take 2, 3 and 4
    /// in order.
    /// </summary>
    public enum UpdateCodes
    {
        ConfigurationChanged = 1,
        NewSessionStarted,
        SessionEnded,
        ServerStatusChanged
    }

    /// <summary>
    /// Incoming datagrams reach ReceiveData from the RemoteSender base, and replies and
    /// notifications leave through its SendData.
    /// </summary>
    public class RemoteAgent : RemoteSender, IRemoteAgent
    {
        private IConfigurationManager _configurationManager;
        private readonly ILogger _logger;
        private readonly ITFTPServer _tftpServer;
        /// <summary>
        /// Endpoints that have sent SubscribeForUpdates; as IPEndPoint equality compares address
        /// and port, the same host on another port counts as a different subscriber.
        /// </summary>
        private readonly List<EndPoint> _subscribers = new List<EndPoint>();


        /// <summary>
        /// Defaults let any address connect and enable the agent; the server's status and session
        /// events are hooked here so subscribers can be notified even before Start is called.
        /// </summary>
        public RemoteAgent(ITFTPServer tftpTFTPServer, IUdpSocketFactory udpSocketFactory, ILogger logger) :base(udpSocketFactory)
        {
            IPPermissions = new List<RemoteAgentIPPermission>();
            IsEnabled = true;
            CanConnectAnyIPAddress = true;
            _logger = logger;
            _tftpServer = tftpTFTPServer;
            _tftpServer.PropertyChanged += TFTPServerPropertyChanged;
            _tftpServer.Sessions.CollectionChanged += TFTPServerSessionsCollectionChanged;
        }

        /// <summary>
        /// All command handling runs inside _locker, so commands from different clients are handled
        /// one at a time.
        /// </summary>
        protected override void ReceiveData(SendBlock block)
        {
            lock (_locker)
            {
                var endPoint = GetIpEndPoint(block.EndPoint);
                // The address check comes before the format check, so a refused sender gets
                // ConnectionForbidden even for a malformed packet.
                if (!IsConnectionAllowed(endPoint.Address))
                {
                    IPEndPoint remoteEndPoint = GetIpEndPoint(block.EndPoint);
                    LogError(Properties.Resources.RemoteAgent_ReceiveData_Request_from_unauthorized_address__Address__0___Port__1_, remoteEndPoint.Address, remoteEndPoint.Port);
                    SendError(block.EndPoint, RemoteConstants.ErrorCodes.ConnectionForbidden);
                    return;
                }
                // A well-formed packet has at least three bytes, the first two fixed markers and
                // the third the command code.
                if (CheckCommandFormat(block))
                {
                    ProcessCommand(block);
                }
                else
                {
                    IPEndPoint remoteEndPoint = GetIpEndPoint(block.EndPoint);
                    LogError(Properties.Resources.RemoteAgent_ReceiveData_Invalid_command_from__Address__0___Port__1_, remoteEndPoint.Address, remoteEndPoint.Port);
                    SendError(block.EndPoint, RemoteConstants.ErrorCodes.InvalidCommand);
                }
            }
        }

        /// <summary>
        /// Returns nothing; every path ends in an acknowledgement, a data reply or an error
        /// datagram to the sender, except a command code with no case below.
        /// </summary>
        private void ProcessCommand(SendBlock block)
        {
            var command = GetCommand(block);

            // SubscribeForUpdates is the only command accepted from an unknown endpoint; the error
            // carries the rejected command code so the client can tell which request failed.
            if (command != RemoteConstants.RemoteCommands.SubscribeForUpdates && !CheckIsInSubscribers(block.EndPoint))
            {
                IPEndPoint remoteEndPoint = GetIpEndPoint(block.EndPoint);
                LogInformation(Properties.Resources.RemoteAgent_ProcessCommand_Received_command_outside_the_session__IP__0___Port__1_, remoteEndPoint.Address, remoteEndPoint.Port);
                SendError(block.EndPoint, RemoteConstants.ErrorCodes.UnknownSource,command);
                return;
            }

            
            try
            {
                // A code that parses but has no case here falls through silently and the sender
                // gets no reply.
                switch (command)
                {
                    case RemoteConstants.RemoteCommands.SubscribeForUpdates:
                        ExecuteStartSession(block);
                        break;
                    case RemoteConstants.RemoteCommands.StartTftpServer:
                        ExecuteStartServer(block);
                        break;
                    case RemoteConstants.RemoteCommands.StopTftpServer:
                        ExecuteStopServer(block);
                        break;
                    case RemoteConstants.RemoteCommands.SetPort:
                        ExecuteSetPort(block);
                        break;
                    case RemoteConstants.RemoteCommands.SetTransferPermissions:
                        ExecuteSetTransferPermissions(block);
                        break;
                    case RemoteConstants.RemoteCommands.AddIPPermission:
                        ExecuteAddIPPermissions(block);
                        break;
                    case RemoteConstants.RemoteCommands.RemoveIPPermission:
                        ExecuteRemoveIPPermissions(block);
                        break;
                    case RemoteConstants.RemoteCommands.SetRootFolder:
                        ExecuteSetRootFolder(block);
                        break;
                    case RemoteConstants.RemoteCommands.SetFileConflictResolving:
                        ExecuteSetFileConflictResolving(block);
                        break;
                    case RemoteConstants.RemoteCommands.SetTimeOut:
                        ExecuteSetTimeOut(block);
                        break;
                    case RemoteConstants.RemoteCommands.SetMaximumRetransmit:
                        ExecuteSetMaximumRetransmit(block);
                        break;
                    case RemoteConstants.RemoteCommands.SetLoggerMode:
                        ExecuteSetLoggerMode(block);
                        break;
                    case RemoteConstants.RemoteCommands.SetDirFileMode:
                        ExecuteSetDirFileMode(block);
                        break;
                    case RemoteConstants.RemoteCommands.GetActiveDownloads:
                        ExecuteGetActiveDownLoads(block);
                        break;
                    case RemoteConstants.RemoteCommands.GetActiveUploads:
                        ExecuteGetActiveUploads(block);
                        break;
                    case RemoteConstants.RemoteCommands.GetServerStatus:
                        ExecuteGetServerStatus(block);
                        break;
                    case RemoteConstants.RemoteCommands.GetServerSettings:
                        ExecuteGetConfigurationSettings(block);
                        break;
                    case RemoteConstants.RemoteCommands.UnsubscribeForUpdates:
                        ExecuteEndSession(block);
                        break;
                }
            }
            catch (ArgumentException argumentNullException)
            {
                System.Diagnostics.Trace.TraceError(argumentNullException.Message);
                IPEndPoint remoteEndPoint = GetIpEndPoint(block.EndPoint);
                LogError(Properties.Resources.RemoteAgent_ProcessCommand_Wrong_command_format__IP_address__0___Port__1___Command__2_, remoteEndPoint.Address, remoteEndPoint.Port, GetCommand(block));
                SendError(block.EndPoint, RemoteConstants.ErrorCodes.CommandFormatWrong, GetCommand(block));
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(ex.Message);
                IPEndPoint remoteEndPoint = GetIpEndPoint(block.EndPoint);
                LogError(Properties.Resources.RemoteAgent_ProcessCommand_Error_in_command_execution__IP_address__0___Port__1___Command__2_, remoteEndPoint.Address, remoteEndPoint.Port, GetCommand(block));
                SendError(block.EndPoint, RemoteConstants.ErrorCodes.UnknownError, GetCommand(block));
            }

        }

        private void ExecuteGetConfigurationSettings(SendBlock block)
        {
            // Reads _configurationManager, which stays null until the ConfigurationManager
            // property is set; until then this and every setting command end in the general catch
            // in ProcessCommand.
            var data = CommandParser.MakeConfigurationRequestedDataMessage(new TFTPServerSettingsInfo(_configurationManager.ServerSettings));
            SendData(block.EndPoint, data);
        }

        private void ExecuteGetServerStatus(SendBlock block)
        {
            var data = CommandParser.MakeServerStatusRequestedDataMessage(_tftpServer.Status);
            SendData(block.EndPoint, data);
        }

        private void ExecuteGetActiveUploads(SendBlock block)
        {
            // GetSessionsData snapshots the server's current sessions, so the reply reflects only
            // the moment of the request.
            var data = GetSessionsData(TFTPSessionType.Upload);
            SendData(block.EndPoint, data);
        }

        private void ExecuteGetActiveDownLoads(SendBlock block)
        {
            var data = GetSessionsData(TFTPSessionType.Download);
            SendData(block.EndPoint, data);
        }

        private void ExecuteSetDirFileMode(SendBlock block)
        {
            // Each setter follows the same order: parse from block.Data, write to ServerSettings,
            // apply, persist, log, acknowledge; a parse exception stops it before anything
            // changes.
            var isDirFileEnabled = CommandParser.GetDirTxtMode(block.Data);

            _configurationManager.ServerSettings.IsDirFileUsed = isDirFileEnabled;
            // Applying before saving means the running server uses the new value even if
            // persisting then throws, in which case the client gets UnknownError instead of an
            // acknowledgement.
            _configurationManager.ApplySettings();
            _configurationManager.SavePersistingSettings();

            LogInformation(Properties.Resources.RemoteAgent_ExecuteSetDirFileMode_Set_allow_dir_file___0___executed, isDirFileEnabled);
            SendACK(block);
        }

        private void ExecuteSetLoggerMode(SendBlock block)
        {
            var loggerMode = CommandParser.GetLoggerMode(block.Data);

            _configurationManager.ServerSettings.LogDetailsLevel = loggerMode;
            _configurationManager.ApplySettings();
            _configurationManager.SavePersistingSettings();

            LogInformation(Properties.Resources.RemoteAgent_ExecuteSetLoggerMode_Set_logger_mode___0___executed, loggerMode);
            SendACK(block);
        }

        private void ExecuteSetMaximumRetransmit(SendBlock block)
        {
            var maximumRetransmit = CommandParser.GetMaximumRetransmit(block.Data);

            _configurationManager.ServerSettings.MaxRetransmit = maximumRetransmit;
            _configurationManager.ApplySettings();
            _configurationManager.SavePersistingSettings();

            LogInformation(Properties.Resources.RemoteAgent_ExecuteSetMaximumRetransmit_Set_max_retransmit___0___executed, maximumRetransmit);
            SendACK(block);
        }

        private void ExecuteSetTimeOut(SendBlock block)
        {
            var timeOut = CommandParser.GetTimeout(block.Data);

            _configurationManager.ServerSettings.Timeout = timeOut;
            _configurationManager.ApplySettings();
            _configurationManager.SavePersistingSettings();

            LogInformation(Properties.Resources.RemoteAgent_ExecuteSetTimeOut_Set_timeout___0___executed, timeOut);
            SendACK(block);
        }

        private void ExecuteSetFileConflictResolving(SendBlock block)
        {
            var filesConflictResolving = CommandParser.GetFileConflictResolving(block.Data);

            _configurationManager.ServerSettings.FileConflictResolve = filesConflictResolving;
            _configurationManager.ApplySettings();
            _configurationManager.SavePersistingSettings();

            LogInformation(Properties.Resources.RemoteAgent_ExecuteSetFileConflictResolving_Set_file_conflict_resolving___0___executed, filesConflictResolving);
            SendACK(block);
        }

        private void ExecuteSetRootFolder(SendBlock block)
        {
            var rootFolder = CommandParser.GetRootFolder(block.Data);

            _configurationManager.ServerSettings.RootFolder = rootFolder;
            _configurationManager.ApplySettings();
            _configurationManager.SavePersistingSettings();

            LogInformation(Properties.Resources.RemoteAgent_ExecuteSetRootFolder_Set_root_folder___0___executed, rootFolder);
            SendACK(block);
        }

        private void ExecuteRemoveIPPermissions(SendBlock block)
        {
            var permissionsToRemove = CommandParser.GetRemovedIPPermissions(block.Data);

            foreach (var ipPermission in permissionsToRemove)
            {
                IEnumerable<IPPermission> removedPermissions =
                _configurationManager.ServerSettings.IPPermissions.Where(
                    p =>
                    p.StartAddress.Equals(ipPermission.StartAddress) &&
                    p.EndAddress.Equals(ipPermission.EndAddress)).ToList();
                // Every duplicate with the same bounds is removed; a request that matches nothing
                // is still acknowledged.
                foreach (var permission in removedPermissions)
                {
                    _configurationManager.ServerSettings.RemoveIPPermission(permission);
                }
            }
            _configurationManager.ApplySettings();
            _configurationManager.SavePersistingSettings();

            LogInformation(Properties.Resources.RemoteAgent_ExecuteRemoveIPPermissions_Remove_permissions_executed);
            SendACK(block);
        }

        private void ExecuteAddIPPermissions(SendBlock block)
        {
            // Each parsed range is added and its start address logged before the batch is applied
            // and saved once.
            var permissionsToAdd = CommandParser.GetAddedIPPermissions(block.Data);

            foreach (var ipPermission in permissionsToAdd)
            {
                LogInformation(ipPermission.StartAddress.ToString());
                _configurationManager.ServerSettings.AddIPPermission(ipPermission);
            }
            _configurationManager.ApplySettings();
            _configurationManager.SavePersistingSettings();

            LogInformation(Properties.Resources.RemoteAgent_ExecuteAddIPPermissions_Add_permissions_executed);
            SendACK(block);
        }

        private void ExecuteSetTransferPermissions(SendBlock block)
        {
            var permissions = CommandParser.GetFileTransferPermissions(block.Data);

            _configurationManager.ServerSettings.TransferPermissions = permissions;
            _configurationManager.ApplySettings();
            _configurationManager.SavePersistingSettings();

            LogInformation(Properties.Resources.RemoteAgent_ExecuteSetTransferPermissions_Set_file_transfer_permissions___0___executed, permissions);
            // Same three-byte acknowledgement as SendACK(block), echoing the command code.
            SendACK(block.EndPoint, GetCommand(block));
        }

        private void ExecuteSetPort(SendBlock block)
        {
            var port = CommandParser.GetPort(block.Data);

            _configurationManager.ServerSettings.BindingPort = port;
            _configurationManager.ApplySettings();
            _configurationManager.SavePersistingSettings();

            LogInformation(Properties.Resources.RemoteAgent_ExecuteSetPort_Set_port___0___executed, port);
            SendACK(block.EndPoint, GetCommand(block));
        }

        private void ExecuteStopServer(SendBlock block)
        {
            // Stop failures are not caught here, so they reach ProcessCommand and are answered
            // with UnknownError.
            _tftpServer.Stop();

            LogInformation(Properties.Resources.RemoteAgent_ExecuteStopServer_Server_stop_executed_);
            SendACK(block);
        }

        private void ExecuteStartServer(SendBlock block)
        {
            // Both failures are handled here rather than in ProcessCommand, so a failed start is
            // logged with its own message but still answered with UnknownError and the command
            // code.
            try
            {
                _tftpServer.Run();

                LogInformation(Properties.Resources.RemoteAgent_ExecuteStartServer_Server_start_executed_);
                SendACK(block);
            }
            catch (System.Net.Sockets.SocketException)
            {
                LogError(Properties.Resources.TFTPServer_Run_Port_is_busy__Server_can_not_be_started___);
                SendError(block.EndPoint, RemoteConstants.ErrorCodes.UnknownError, GetCommand(block));
            }
            catch (Exception)
            {
                LogError(Properties.Resources.TFTPTool_Start_Error_starting_server_on_startup_);
                SendError(block.EndPoint, RemoteConstants.ErrorCodes.UnknownError, GetCommand(block));
            }        
        }

        private void ExecuteStartSession(SendBlock block)
        {
            // Subscribing again from the same endpoint adds no duplicate but is still
            // acknowledged.
            var isExist = _subscribers.Exists(p => p.Equals(block.EndPoint));

            if (!isExist)
            {
                lock (_subscribers)
                    _subscribers.Add(block.EndPoint);
            }

            LogInformation(Properties.Resources.RemoteAgent_ExecuteStartSession_Session_start_executed_);
            SendACK(block);
        }

        private void ExecuteEndSession(SendBlock block)
        {
            // The sender is known to be subscribed, since ProcessCommand refuses
            // UnsubscribeForUpdates from unknown endpoints; removal happens under the _subscribers
            // lock that NotifySubscribers also holds.
            var endPointToRemove = _subscribers.FirstOrDefault(p => p.Equals(block.EndPoint));

            lock (_subscribers)
                _subscribers.Remove(endPointToRemove);

            SendACK(block);
        }

        /// <summary>
        /// Does nothing when disabled; IsRunning becomes true only if BeginReceive did not throw,
        /// and start errors are logged rather than rethrown.
        /// </summary>
        public void Start()
        {
            if (IsEnabled)
            {
                try
                {
                    BeginReceive();
                    IsRunning = true;

                    LogInformation(Properties.Resources.RemoteAgent_Start_Remote_agent_is_started);
                }
                catch (System.Net.Sockets.SocketException error)
                {
                    System.Diagnostics.Trace.TraceError(error.Message);
                    LogError(Properties.Resources.RemoteAgent_Start_Selected_port_is_busy__Agent_can_not_be_started);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.TraceError(ex.Message);
                    LogError(Properties.Resources.RemoteAgent_Start_Unexpected_error__Agent_can_not_be_started);
                }
            }
        }

        /// <summary>
        /// Acts only when enabled and running, so a second Stop is a no-op; IsRunning stays true if
        /// StopReceive throws.
        /// </summary>
        public void Stop()
        {
            if (IsEnabled)
            {
                try
                {
                    if (IsRunning)
                    {
                        StopReceive();

                        LogInformation(Properties.Resources.RemoteAgent_Stop_Remote_agent_is_stopped___);
                        IsRunning = false;
                    }
                }
                catch (Exception error)
                {
                    System.Diagnostics.Trace.TraceError(error.Message);
                    LogError(Properties.Resources.RemoteAgent_Stop_Unexpected_error_during_stopping);
                }
            }
        }

        public bool IsRunning { get; private set; }

        public bool IsEnabled { get; set; }

        public bool CanConnectAnyIPAddress { get; set; }

        /// <summary>
        /// Consulted only when CanConnectAnyIPAddress is false; an empty list then refuses every
        /// address.
        /// </summary>
        public IEnumerable<RemoteAgentIPPermission> IPPermissions { get; set; }

        /// <summary>
        /// The setter moves the NewSettingsApplied handler from the old manager to the new one;
        /// assigning the same instance again changes nothing, which avoids a second handler.
        /// </summary>
        public IConfigurationManager ConfigurationManager
        {
            get { return _configurationManager; }
            set
            {
                if (_configurationManager != value)
                {
                    if (_configurationManager != null)
                    {
                        _configurationManager.NewSettingsApplied -= NewSettingsApplied;
                    }

                    _configurationManager = value;
                    _configurationManager.NewSettingsApplied += NewSettingsApplied; 
                }
            }
        }


        /// <summary>
        /// Reads the list under _locker, which ReceiveData already holds on this thread; C# locks
        /// are re-entrant, so this does not block.
        /// </summary>
        private bool CheckIsInSubscribers(EndPoint endPoint)
        {
            bool isValidEndPoint;
            lock (_locker)
            {
                var xsd = _subscribers.FirstOrDefault(p => p.Equals(endPoint));
                isValidEndPoint = xsd != null;
            }
            return isValidEndPoint;
        }

        /// <summary>
        /// Sends one update per added or removed session; Replace, Move and Reset actions produce
        /// no message.
        /// </summary>
        private void TFTPServerSessionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var item in e.NewItems)
                {
                    var sessionInfo = (ITFTPSession) item;
                    var data = CommandParser.MakeSessionUpdateMessage(RemoteConstants.UpdateType.NewSessionStarted, new SessionInfo(sessionInfo));
                    NotifySubscribers(data);
                }
            }
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var item in e.OldItems)
                {
                    var sessionInfo = (ITFTPSession) item;
                    var data = CommandParser.MakeSessionUpdateMessage(RemoteConstants.UpdateType.SessionEnded, new SessionInfo(sessionInfo));
                    NotifySubscribers(data);
                }
            }
        }

        /// <summary>
        /// Sends the full current settings, not only the changed value, to every allowed
        /// subscriber.
        /// </summary>
        private void NewSettingsApplied(object sender, EventArgs e)
        {
            var data = CommandParser.MakeConfigurationUpdateMessage(new TFTPServerSettingsInfo(_configurationManager.ServerSettings));
            NotifySubscribers(data);
        }

        private void TFTPServerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // PropertyHelper turns the expression into the property's name, so only Status changes
            // are forwarded and other property notifications are ignored.
            if (e.PropertyName == PropertyHelper.GetPropertyName<ITFTPServer>(server => server.Status))
            {
                var data = CommandParser.MakeServerStatusUpdateMessage(_tftpServer.Status);
                NotifySubscribers(data);
            }
        }

        private void NotifySubscribers(byte[] data)
        {
            // Its own lock, not _locker: the server raises its events under its lock, which a
            // command holding _locker may be waiting for.
            lock (_subscribers)
            {
                foreach (var remote in _subscribers)
                {
                    // The address check is repeated at send time, so a subscriber whose address is
                    // no longer permitted keeps its entry but stops receiving updates.
                    if (IsConnectionAllowed(((IPEndPoint) remote).Address))
                    {
                        SendData(remote, data);
                    }
                }
            }
        }

        /// <summary>
        /// Layout is marker byte, error byte, error code, command code, with None when no command
        /// applies; send failures are logged and swallowed so error reporting never throws back
        /// into the caller.
        /// </summary>
        private void SendError(EndPoint remote, RemoteConstants.ErrorCodes errorCode, RemoteConstants.RemoteCommands command = RemoteConstants.RemoteCommands.None)
        {
            try
            {
                var errorCommand = new[]
                                       {
                                           RemoteConstants.FirstConstantByte,
                                           RemoteConstants.ErrorByte,
                                           (byte) errorCode,
                                           (byte) command
                                       };
                SendData(remote, errorCommand);
            }
            catch (Exception ex)
            {
                LogError(Properties.Resources.RemoteAgent_SendError_Error_in_sending_error_message);
                System.Diagnostics.Trace.TraceError(ex.Message);
            }

        }

        /// <summary>
        /// Layout is two fixed bytes followed by the command code being acknowledged.
        /// </summary>
        private void SendACK(EndPoint remote, RemoteConstants.RemoteCommands command = RemoteConstants.RemoteCommands.None)
        {
            var ackCommand = new byte[] { 100, 201, Convert.ToByte(command) };
            SendData(remote, ackCommand);
        }

        private void SendACK(SendBlock block)
        {
            SendACK(block.EndPoint, GetCommand(block));
        }

        /// <summary>
        /// Length &gt; 2 guarantees that GetCommand can read index 2.
        /// </summary>
        private bool CheckCommandFormat(SendBlock block)
        {
            return block.Data.Length > 2 && block.Data[0] == 100 && block.Data[1] == 200;
        }

        protected override void LogInformation(string message, params object[] args)
        {
            // The caller's message is formatted with its arguments first, then wrapped in the
            // agent prefix resource before reaching the logger.
            var resultMessage = string.Format(message, args);
            resultMessage = string.Format(Properties.Resources.RemoteAgent_LogInformation_Remote_agent___0_, resultMessage);
            _logger.AddInformation(resultMessage);
        }

        protected override void LogError(string message, params object[] args)
        {
            var resultMessage = string.Format(message, args);
            resultMessage = string.Format(Properties.Resources.RemoteAgent_LogInformation_Remote_agent___0_, resultMessage);
            _logger.AddError(resultMessage);
        }

        /// <summary>
        /// The cast assumes every endpoint is an IPEndPoint; any other EndPoint type throws
        /// InvalidCastException.
        /// </summary>
        private IPEndPoint GetIpEndPoint(EndPoint endPoint)
        {
            return (IPEndPoint)endPoint;
        }  

        private RemoteConstants.RemoteCommands GetCommand(SendBlock block)
        {
            try
            {
                // The byte is turned into its decimal text, for example 7 becomes "7", and
                // Enum.Parse accepts numeric text even when no member has that value.
                return (RemoteConstants.RemoteCommands)Enum.Parse(typeof(RemoteConstants.RemoteCommands), block.Data[2].ToString());
            }
            catch (Exception error)
            {
                System.Diagnostics.Trace.TraceError(error.Message);
                IPEndPoint remoteEndPoint = GetIpEndPoint(block.EndPoint);
                LogError(Properties.Resources.RemoteAgent_GetCommand_Unknown_command__IP___0___Port__1_, remoteEndPoint.Address, remoteEndPoint.Port);
                // On failure the error is logged and None is returned, so the caller still has a
                // command code to put in replies.
                return RemoteConstants.RemoteCommands.None;
            }
        }

        private byte[] GetSessionsData(TFTPSessionType type)
        {
            // Any type other than Download is labelled GetActiveUploads in the reply.
            var sessions = _tftpServer.Sessions.Where(p => p.SessionType == type).ToList();
            var sessionInfo = new List<SessionInfo>();
            foreach (var session in sessions)
            {
                sessionInfo.Add(new SessionInfo(session));
            }
            var command = type == TFTPSessionType.Download
                              ? RemoteConstants.RemoteCommands.GetActiveDownloads
                              : RemoteConstants.RemoteCommands.GetActiveUploads;

            return CommandParser.MakeSessionListRequestedDataMessage(command, sessionInfo);
        }

        private bool IsConnectionAllowed(IPAddress address)
        {
            if (CanConnectAnyIPAddress)
            {
                return true;
            }
            // The first range containing the address is enough; ranges are inclusive at both ends.
            var addressRange = IPPermissions.Where(p => DoesAddressBelongToRange(address, p)).FirstOrDefault();
            return addressRange != null;
        }

        private static bool DoesAddressBelongToRange(IPAddress address, RemoteAgentIPPermission permission)
        {
            var startResult = IPAddressCompare(permission.StartAddress, address);
            var endResult = IPAddressCompare(address, permission.EndAddress);
            return startResult <= 0 && endResult <= 0;
        }

        private static int IPAddressCompare(IPAddress x, IPAddress y)
        {
            int result = 0;
            var xBytes = x.GetAddressBytes();
            var yBytes = y.GetAddressBytes();
            if (xBytes.Length != yBytes.Length)
            {
                result = xBytes.Length - yBytes.Length;
            }
            else
            {
                for (int i = 0; i < xBytes.Length; i++)
                {
                    if (xBytes[i] != yBytes[i])
                    {
                        result = xBytes[i] - yBytes[i];
                        break;
                    }
                }
            }
            return result;
        }
    }
}
