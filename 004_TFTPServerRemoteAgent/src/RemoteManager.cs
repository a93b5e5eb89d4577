/*
 * Acts as the client side of a remote control link to a TFTP server. It sends configuration and
 * query commands over UDP to a fixed server endpoint and turns the server's replies into callback
 * calls. Each command is built as bytes by CommandParser and handed to the base class socket.
 * Replies come back through ReceiveData, which checks the marker byte and dispatches on byte 1 to
 * one of four handlers. Start or StartWaitForServerUpdates must open the socket before any command
 * is sent. Decoding failures in the handlers are logged through Trace and not thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using System.Net;
using System.Net.Sockets;
using TFTPServer.Foundation.Definitions;
using TFTPServer.RemoteAgent.Properties;

namespace TFTPServer.RemoteAgent
{
    public class RemoteManager : RemoteSender, IRemoteManager
    {
        // ReSharper disable InconsistentNaming
        private readonly CommandConfirmationCallback _commandConfirmationCallback;
        private readonly DataCallback _dataCallback;
        private readonly UpdateCallback _updateCallback;
        private readonly ErrorCallback _errorCallback;
        // ReSharper restore InconsistentNaming
        private IPEndPoint _remoteEndPoint;

        /// <summary>
        /// Interface and Port replace the base defaults and are read only when BeginReceive opens
        /// the socket, so they decide where replies are received. Nothing is sent or received until
        /// Start or StartWaitForServerUpdates runs.
        /// </summary>
        public RemoteManager(IPAddress boundInterface, int boundPort, IPAddress serverIp, int serverPort, CommandConfirmationCallback commandConfirmationCallback, DataCallback dataCallback, UpdateCallback updateCallback, ErrorCallback errorCallback, IUdpSocketFactory factory)
            : base(factory)
        {
            Interface = boundInterface;
            Port = boundPort;
            ServerIP = serverIp;
            ServerPort = serverPort;
            _remoteEndPoint = new IPEndPoint(ServerIP, ServerPort);

            _commandConfirmationCallback = commandConfirmationCallback;
            _dataCallback = dataCallback;
            _updateCallback = updateCallback;
            _errorCallback = errorCallback;
        }

        /// <summary>
        /// Closes the socket if the object is collected without Stop or Dispose having been called.
        /// </summary>
        ~RemoteManager()
        {
            StopReceive();
        }

        #region Method implementation

        /// <summary>
        /// Every command method follows the same pattern: CommandParser builds the bytes, and
        /// SendDataToServer sends them without waiting. The server's answer arrives later through
        /// ReceiveData and one of the callbacks.
        /// </summary>
        public void StartSession()
        {
            byte[] data = CommandParser.MakeStartSessionCommand();
            SendDataToServer(data);
        }

        public void SetPort(int port)
        {
            byte[] data = CommandParser.MakeSetPortCommand(port);
            SendDataToServer(data);
        }

        public void SetTransferPermissions(FileTransferPermissions fileTransferPermissions)
        {
            byte[] data = CommandParser.MakeSetTransferPermissionCommand(fileTransferPermissions);
            SendDataToServer(data);
        }


        public void AddIPPermissions(IEnumerable<IPPermission> permissions)
        {
            byte[] data = CommandParser.MakeAddIPPermissionsCommand(permissions);
            SendDataToServer(data);
        }

        public void RemoveIPPermissions(IEnumerable<IPPermission> permissions)
        {
            
            byte[] data = CommandParser.MakeRemoveIPPermissionsCommand(permissions);
            SendDataToServer(data);
        }

        public void SetRootFolder(string folder)
        {
            byte[] data = CommandParser.MakeSetRootFolderCommand(folder);
            SendDataToServer(data);
        }

        public void SetFileConfliceResolveWay(FileNamesConflictResolve way)
        {
            byte[] data = CommandParser.MakeSetFileConflictResolvingCommand(way);
            SendDataToServer(data);
        }

        public void SetTimeout(int timeout)
        {
            byte[] data = CommandParser.MakeSetTimeoutCommand(timeout);
            SendDataToServer(data);
        }

        public void SetMaxRetransmit(int retransmit)
        {
            byte[] data = CommandParser.MakeSetMaximumRetransmitCommand(retransmit);
            SendDataToServer(data);
        }

        public void SetLoggerMode(LoggingDetailsLevel level)
        {
            byte[] data = CommandParser.MakeSetLoggerModeCommand(level);
            SendDataToServer(data);
        }

        public void SetAllowDirTxt(bool isAllow)
        {
            byte[] data = CommandParser.MakeSetDirTxdtMoeCommand(isAllow);
            SendDataToServer(data);
        }
        /// <summary>
        /// The query methods only send the request. The decoded result reaches the caller through
        /// the data callback, tagged with the command read from byte 2 of the reply.
        /// </summary>
        public void GetDownloadSessions()
        {
            byte[] data = CommandParser.MakeGetActiveDownloadsCommand();
            SendDataToServer(data);
        }

        public void GetUploadsSessions()
        {
            byte[] data = CommandParser.MakeGetActiveUploadsCommand();
            SendDataToServer(data);
        }

        public void GetServerStatus()
        {
            byte[] data = CommandParser.MakeGetServerStatusCommand();
            SendDataToServer(data);
        }

        public void GetConfiguration()
        {
            byte[] data = CommandParser.MakeGetConfigurartionCommand();
            SendDataToServer(data);
        }

        public void EndSession()
        {
            byte[] data = CommandParser.MakeEndSessionCommand();
            SendDataToServer(data);
        }

        /// <summary>
        /// Opens or reopens the socket like Start does, but without Start's logging and exception
        /// handling.
        /// </summary>
        public void StartWaitForServerUpdates()
        {
            BeginReceive();
        }

        public IPAddress ServerIP { get; private set; }
        public int ServerPort { get; private set; }
        

        #endregion



        #region IRemoteManager Members

        /// <summary>
        /// BeginReceive stops any existing socket first, so a second Start call restarts listening
        /// instead of opening another socket. A SocketException, such as one raised when the local
        /// port is in use, is logged with its own message, and any other exception with a generic
        /// one. Both are rethrown.
        /// </summary>
        public void Start()
        {
            try
            {

                BeginReceive();
            }
            catch(SocketException ex)
            {
                Trace.TraceError(ex.Message);
                LogError(Resources.RemoteManager_Start_Selected_port_is_busy__Agent_can_not_be_started);
                throw;
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.Message);
                LogError(Resources.RemoteManager_Start_Unexpected_error__Agent_can_not_be_started);
                throw;
            }
        }

        /// <summary>
        /// Unlike Start, this method logs any exception and swallows it, so it always returns
        /// normally.
        /// </summary>
        public void Stop()
        {
            try
            {
                StopReceive();
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.Message);
                LogError(Resources.RemoteManager_Stop_Unexpected_error_during_stopping);
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Has the same effect as Stop but has no try/catch, so an exception from closing the
        /// socket reaches the caller.
        /// </summary>
        public void Dispose()
        {
            StopReceive();
        }

        #endregion

        /// <summary>
        /// The base SendData skips sending when no socket is open, so a command issued before Start
        /// is silently lost.
        /// </summary>
        private void SendDataToServer(byte[] data)
        {
            SendData(_remoteEndPoint, data);
        }

        protected override void ReceiveData(SendBlock block)
        {
            // Replies shorter than two bytes, or whose first byte is not 100, are ignored. Byte 1
            // selects the reply kind, and a value outside the four cases below is dropped without
            // any log entry.
            if (block.Data == null || block.Data.Length < 2 || block.Data[0] != 100) { return; }

            var command = (RemoteConstants.RemoteCommands)block.Data[1];
            switch (command)
            {
                case RemoteConstants.RemoteCommands.ActionConfirmed:
                    {
                        ProcessACK(block);
                        break;
                    }

                case RemoteConstants.RemoteCommands.ErrorOccured:
                    {
                        ProcessError(block);
                        break;
                    }

                case RemoteConstants.RemoteCommands.SendRequestedData:
                    {
                        ProcessRequestedDate(block);
                        break;
                    }

                case RemoteConstants.RemoteCommands.SendUpdate:
                    {
                        ProcessUpdate(block);
                        break;
                    }

            }
        }

        /// <summary>
        /// Byte 2 gives the update type, and CommandParser decodes the whole block for that type.
        /// An unknown type still reaches the update callback, with null data. Any exception,
        /// including an index error from a block too short to hold byte 2, is logged and not
        /// rethrown.
        /// </summary>
        private void ProcessUpdate(SendBlock block)
        {
            try
            {
                var updateType = (RemoteConstants.UpdateType)block.Data[2];

                object data = null;
                switch (updateType)
                {
                    case RemoteConstants.UpdateType.ServerSettings:
                        {
                            data = CommandParser.GetServerSettingsInfo(block.Data);
                            break;
                        }
                    case RemoteConstants.UpdateType.ServerStatus:
                        {
                            data = CommandParser.GetServerStatus(block.Data);
                            break;
                        }

                    // Both session events decode to a single session, and the callback tells them
                    // apart by updateType.
                    case RemoteConstants.UpdateType.SessionFinished:
                    case RemoteConstants.UpdateType.SessionStarted:
                        {
                            data = CommandParser.GetTftpSessionFromMessage(block.Data);
                            break;
                        }
                }

                if (_updateCallback != null)
                {
                    _updateCallback(updateType, data);
                }
            }
            catch (Exception ex)
            {
                LogError(ex.Message);
            }
        }

        /// <summary>
        /// Byte 2 names the query being answered. For example, a reply whose byte 2 is
        /// QueryActiveUploads is decoded as a session list and passed to the data callback together
        /// with that command. An unrecognised query gives null data.
        /// </summary>
        private void ProcessRequestedDate(SendBlock block)
        {
            try
            {
                var command = (RemoteConstants.RemoteCommands)block.Data[2];
                object data = null;
                switch (command)
                {
                    case RemoteConstants.RemoteCommands.QueryServerStatus:
                        {
                            data = CommandParser.GetServerStatus(block.Data);
                            break;
                        }

                    case RemoteConstants.RemoteCommands.QueryConfiguration:
                        {
                            data = CommandParser.GetServerSettingsInfo(block.Data);
                            break;
                        }

                    // Downloads and uploads share one list format, and the callback tells them
                    // apart by command.
                    case RemoteConstants.RemoteCommands.QueryActiveDownloads:
                    case RemoteConstants.RemoteCommands.QueryActiveUploads:
                        {
                            data = CommandParser.GetTFTPSessionList(block.Data);
                            break;
                        }
                }

                if (_dataCallback != null)
                {
                    _dataCallback(command, data);
                }
            }
            catch (Exception ex)
            {
                LogError(ex.Message);
            }
        }

        /// <summary>
        /// Byte 2 holds the error code and byte 3 the command that failed. Both bytes are read only
        /// when an error callback is registered.
        /// </summary>
        private void ProcessError(SendBlock block)
        {
            try
            {
                if (_errorCallback != null)
                {
                    var errorCode = (RemoteConstants.ErrorCodes)block.Data[2];
                    var command = (RemoteConstants.RemoteCommands)block.Data[3];

                    _errorCallback(errorCode, command);
                }
            }
            catch (Exception ex)
            {
                LogError(ex.Message);
            }
        }

        /// <summary>
        /// Byte 2 names the confirmed command. As with errors, it is read only when a confirmation
        /// callback is set.
        /// </summary>
        private void ProcessACK(SendBlock block)
        {
            try
            {
                if (_commandConfirmationCallback != null)
                {
                    var command = (RemoteConstants.RemoteCommands)block.Data[2];

                    _commandConfirmationCallback(command);
                }
                
            }
            catch (Exception ex)
            {
                LogError(ex.Message);
            }
        }

        /// <summary>
        /// Both log hooks go straight to System.Diagnostics.Trace, so whether output appears
        /// depends on the configured trace listeners.
        /// </summary>
        protected override void LogInformation(string message, params object[] args)
        {
            Trace.TraceInformation(message, args);
        }

        protected override void LogError(string message, params object[] args)
        {
            Trace.TraceError(message, args);
        }
    }
}
