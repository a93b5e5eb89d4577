/*
 * End-to-end tests of remote control over UDP: a RemoteManager client on loopback sends commands
 * to the RemoteAgent, which acts on a running TFTP server and its ConfigurationManager. Record
 * pushes every callback the client raises into one shared list. Expect waits for the first
 * matching entry and removes it, so each test sends a command and then waits for its ack, data,
 * update or error. GetServerStatus is refused until StartSession opens a session. The constructor
 * applies settings with the agent enabled and starts server and client, and Dispose stops them in
 * reverse order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GalaSoft.MvvmLight.Threading;
using TFTPServer.Foundation.Definitions;
using TFTPServer.InfrastructureServices;
using TFTPServer.NetworkOperationsManager;
using TFTPServer.RemoteAgent;
using Xunit;
using Agent = TFTPServer.RemoteAgent.RemoteAgent;
using Commands = TFTPServer.Foundation.Definitions.RemoteConstants.RemoteCommands;
using Server = TFTPServer.NetworkOperationsManager.TFTPServer;

namespace TFTPServer.Tests
{
    public class RemoteControlTests : IDisposable
    {
        private readonly Logger _logger = new Logger { IsInformationShown = true };
        private readonly FileManager _files = new FileManager();
        private readonly Server _server;
        private readonly Agent _agent;
        private readonly ConfigurationManager _manager;
        private readonly RemoteManager _remote;
        /// <summary>
        /// Each entry is (kind, key, data). The kind names the callback; the key is the command,
        /// update type or error code; the data is the payload or, for errors, the command that
        /// failed.
        /// </summary>
        private readonly List<Tuple<string, object, object>> _received = new List<Tuple<string, object, object>>();
        private readonly MachineState _machine = new MachineState();

        public RemoteControlTests()
        {
            // As the service does, with a dispatcher whose thread runs no loop.
            var thread = new Thread(DispatcherHelper.Initialize);
            // Joining makes sure DispatcherHelper is initialized before anything below runs.
            thread.Start();
            thread.Join();

            _server = new Server(_files, _logger, new SecurityManager());
            _agent = new Agent(_server, new UdpSocketFactory(), _logger);
            _manager = new ConfigurationManager(_logger, _files, new SecurityManager(), _server, _agent);
            // The agent gets the manager so that remote set commands change, apply and save
            // ServerSettings, as SetCommands_ChangeApplyAndSaveSettings checks.
            _agent.ConfigurationManager = _manager;
            var settings = _manager.ServerSettings;
            settings.RootFolder = _machine.NewFolder();
            // The TFTP server and the agent both bind to loopback, each on its own free port.
            settings.BindingIP = settings.RemoteAgentInterface = "127.0.0.1";
            settings.BindingPort = TestEnvironment.FreeUdpPort();
            settings.RemoteAgentPort = TestEnvironment.FreeUdpPort();
            settings.IsRemoteAgentEnabled = true;
            _manager.ApplySettings();
            _server.Run();

            // The client binds its own free loopback port and talks to the agent's port. Its four
            // callbacks map ack, data, update and error onto Record, and the error callback's
            // arguments are stored as (error code, command).
            _remote = new RemoteManager(IPAddress.Loopback, TestEnvironment.FreeUdpPort(), IPAddress.Loopback, settings.RemoteAgentPort,
                c => Record("ack", c, null), (c, d) => Record("data", c, d), (u, d) => Record("update", u, d),
                (e, c) => Record("error", e, c), new UdpSocketFactory());
            _remote.Start();
        }

        public void Dispose()
        {
            try
            {
                _remote.Stop();
                _agent.Stop();
                _server.Terminate();
                _logger.EndSaveToFile();
            }
            finally
            {
                _machine.Dispose();
            }
        }

        /// <summary>
        /// Locked because Expect reads and removes entries while callbacks add them.
        /// </summary>
        private void Record(string kind, object key, object data)
        {
            lock (_received) _received.Add(Tuple.Create(kind, key, data));
        }

        /// <summary>
        /// Polls with TestEnvironment.WaitFor until an entry of this kind and key appears, and
        /// otherwise fails with kind and key as the message. The entry is then removed, so a second
        /// Expect for the same key needs a new callback. Returns the entry's data.
        /// </summary>
        private object Expect(string kind, object key)
        {
            Tuple<string, object, object> item = null;
            Assert.True(TestEnvironment.WaitFor(() =>
            {
                lock (_received) item = _received.FirstOrDefault(r => r.Item1 == kind && Equals(r.Item2, key));
                return item != null;
            }), kind + " " + key);
            lock (_received) _received.Remove(item);
            return item.Item3;
        }

        /// <summary>
        /// Runs a command and waits for its acknowledgement, so the next step starts only after the
        /// agent has acted on it.
        /// </summary>
        private void Confirmed(Action command, Commands expected)
        {
            command();
            Expect("ack", expected);
        }

        /// <summary>
        /// Without a session, GetServerStatus gets UnknownSource with the command as data. After
        /// StartSession it returns Run, and after EndSession it is refused again.
        /// </summary>
        [Fact]
        public void Session_IsNeededForCommands()
        {
            _remote.GetServerStatus();
            Assert.Equal(Commands.CmdGetServerStatus, Expect("error", RemoteConstants.ErrorCodes.UnknownSource));
            Confirmed(_remote.StartSession, Commands.CmdStartSession);
            _remote.GetServerStatus();
            Assert.Equal(TFTPServerStatus.Run, Expect("data", Commands.CmdGetServerStatus));
            Confirmed(_remote.EndSession, Commands.CmdEndSession);
            _remote.GetServerStatus();
            Expect("error", RemoteConstants.ErrorCodes.UnknownSource);
        }

        [Fact]
        public void SetCommands_ChangeApplyAndSaveSettings()
        {
            // The folder name holds a non-ASCII character, so the root path must come through the
            // command's encoding unchanged to pass the check below.
            var root = Directory.CreateDirectory(Path.Combine(_machine.NewFolder(), "r\u00e9pertoire")).FullName;
            var port = TestEnvironment.FreeUdpPort();
            var range = new IPPermission { StartAddress = IPAddress.Parse("10.0.0.1"), EndAddress = IPAddress.Parse("10.0.0.5"), IsUploadsAllowed = true };
            Confirmed(_remote.StartSession, Commands.CmdStartSession);
            // Each set command is confirmed before the next one is sent, so all the values checked
            // below are in place.
            Confirmed(() => _remote.SetPort(port), Commands.CmdSetPort);
            Confirmed(() => _remote.SetTransferPermissions(FileTransferPermissions.DownloadsOnly), Commands.CmdSetTransferPermission);
            Confirmed(() => _remote.SetRootFolder(root), Commands.CmdSetRootFolder);
            Confirmed(() => _remote.SetFileConfliceResolveWay(FileNamesConflictResolve.SendError), Commands.CmdSetFileConflictResolving);
            Confirmed(() => _remote.SetTimeout(7), Commands.CmdSetTimeout);
            Confirmed(() => _remote.SetMaxRetransmit(9), Commands.CmdSetMaximumRetransmit);
            Confirmed(() => _remote.SetLoggerMode(LoggingDetailsLevel.Verbose), Commands.CmdSetLoggerMode);
            Confirmed(() => _remote.SetAllowDirTxt(true), Commands.CmdSetDirTxtMode);
            // Two ranges are added and the second is removed, leaving only range, which the single
            // remaining permission must equal.
            Confirmed(() => _remote.AddIPPermissions(new[] { range, new IPPermission { StartAddress = IPAddress.Parse("10.0.1.1"), EndAddress = IPAddress.Parse("10.0.1.1") } }), Commands.CmdAddIpPermissions);
            Confirmed(() => _remote.RemoveIPPermissions(new[] { new IPPermission { StartAddress = IPAddress.Parse("10.0.1.1"), EndAddress = IPAddress.Parse("10.0.1.1") } }), Commands.CmdRemoveIpPermissions);

            var settings = _manager.ServerSettings;
            // After the port change the new port is bound and the server is running again.
            Assert.Equal(port, _server.ListenPort);
            Assert.Equal(TFTPServerStatus.Run, _server.Status);
            Assert.Equal(root, _files.RootFolder);
            Assert.Equal(FileNamesConflictResolve.SendError, _files.ConflictResolvingWay);
            Assert.True(_files.EnableDirTxt);
            Assert.Equal(7, _server.TimeOut);
            Assert.Equal(9, _server.ResendCount);
            Assert.Equal(FileTransferPermissions.DownloadsOnly, settings.TransferPermissions);
            Assert.Equal(LoggingDetailsLevel.Verbose, settings.LogDetailsLevel);
            Assert.Equal(0, range.CompareTo(settings.IPPermissions.Single()));

            // A fresh manager loading the default settings file sees the same values, so the set
            // commands also saved them.
            var saved = new ConfigurationManager(_logger, _files, new SecurityManager(), _server, _agent);
            saved.LoadPersistingSettings();
            Assert.Equal(0, settings.CompareTo(saved.ServerSettings));
        }

        [Fact]
        public void GetCommands_ReturnSessionsStatusAndConfiguration()
        {
            // At 2000 bytes the file needs more than one 512-byte block, so the download session
            // stays open while it is queried, because the client never acks.
            File.WriteAllBytes(Path.Combine(_files.RootFolder, "held.bin"), new byte[2000]);
            Confirmed(_remote.StartSession, Commands.CmdStartSession);
            using (var client = new TftpClient(_manager.ServerSettings.BindingPort))
            {
                client.Send(TftpClient.Request(1, "held.bin"), new IPEndPoint(IPAddress.Loopback, _server.ListenPort));
                Assert.True(TestEnvironment.WaitFor(() => _server.Sessions.Count == 1));
                // The session list carries the name, size and type of the held download; the
                // uploads list is empty.
                _remote.GetDownloadSessions();
                var download = ((IEnumerable<SessionInfo>)Expect("data", Commands.CmdGetActiveDownloads)).Single();
                Assert.Equal("held.bin", download.FileName);
                Assert.Equal(2000, download.FileSize);
                Assert.Equal(TFTPSessionType.Downloading, download.SessionType);
                _remote.GetUploadsSessions();
                Assert.Empty((IEnumerable<SessionInfo>)Expect("data", Commands.CmdGetActiveUploads));
            }
            // The configuration reports both the settings' root folder and the port the server
            // listens on.
            _remote.GetConfiguration();
            var configuration = (TFTPServerSettingsInfo)Expect("data", Commands.CmdGetConfiguration);
            Assert.Equal(_manager.ServerSettings.RootFolder, configuration.RootFolder);
            Assert.Equal(_server.ListenPort, configuration.BindingPort);
        }

        [Fact]
        public void Updates_ReachSubscriber()
        {
            File.WriteAllBytes(Path.Combine(_files.RootFolder, "small.bin"), new byte[100]);
            Confirmed(_remote.StartSession, Commands.CmdStartSession);
            // Subscribing before the download starts lets both the started and the finished update
            // reach the client.
            _remote.StartWaitForServerUpdates();
            using (var client = new TftpClient(_server.ListenPort))
                client.Get("small.bin");
            Assert.Equal("small.bin", ((SessionInfo)Expect("update", RemoteConstants.UpdateType.SessionStarted)).FileName);
            Assert.True(((SessionInfo)Expect("update", RemoteConstants.UpdateType.SessionFinished)).IsSuccess);
            // Applying settings sends a settings update with the new timeout; stopping a server
            // that has no sessions sends status Stop.
            _manager.ServerSettings.Timeout = 8;
            _manager.ApplySettings();
            Assert.Equal(8, ((TFTPServerSettingsInfo)Expect("update", RemoteConstants.UpdateType.ServerSettings)).Timeout);
            _server.Stop();
            Assert.Equal(TFTPServerStatus.Stop, Expect("update", RemoteConstants.UpdateType.ServerStatus));
        }

        [Fact]
        public void ForbiddenAndMalformedCommands_GetErrors()
        {
            Confirmed(_remote.StartSession, Commands.CmdStartSession);
            using (var raw = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                raw.Client.ReceiveTimeout = 5000;
                var agent = new IPEndPoint(IPAddress.Loopback, _agent.Port);
                var from = new IPEndPoint(IPAddress.Any, 0);
                // An invalid packet from a socket that never opened a session still gets an error
                // reply, whose byte at index 2 is InvalidCommand.
                raw.Send(new byte[] { 1, 2, 3 }, 3, agent);
                Assert.Equal((byte)RemoteConstants.ErrorCodes.InvalidCommand, raw.Receive(ref from)[2]);
            }
            // An enum value cast from 9 is rejected with CommandFormatWrong, carrying the command
            // as data.
            _remote.SetFileConfliceResolveWay((FileNamesConflictResolve)9);
            Assert.Equal(Commands.CmdSetFileConflictResolving, Expect("error", RemoteConstants.ErrorCodes.CommandFormatWrong));

            _agent.CanConnectAnyIPAddress = false;
            _agent.IPPermissions = new[] { new RemoteAgentIPPermission { StartAddress = IPAddress.Parse("10.0.0.1"), EndAddress = IPAddress.Parse("10.0.0.9") } };
            _remote.GetServerStatus();
            Expect("error", RemoteConstants.ErrorCodes.ConnectionForbidden);
        }

        [Fact]
        public void BusyPort_IsReportedNotThrown()
        {
            // The agent is stopped so that a socket with exclusive use can take its port.
            _agent.Stop();
            using (var blocker = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp) { ExclusiveAddressUse = true })
            {
                blocker.Bind(new IPEndPoint(IPAddress.Loopback, _agent.Port));
                // Starting on the busy port logs an error and leaves IsRunning false instead of
                // throwing.
                _agent.Start();
                Assert.False(_agent.IsRunning);
                Assert.Contains(_logger.Messages, m => m.Type == LogMessageType.Error && m.Message.Contains("port is busy"));
                // This client uses the agent's port as its local port, so its Start throws
                // SocketException while the blocker holds that port.
                var client = new RemoteManager(IPAddress.Loopback, _agent.Port, IPAddress.Loopback, 1, null, null, null, null, new UdpSocketFactory());
                Assert.Throws<SocketException>(() => client.Start());
            }
            // Once the blocker is disposed, the agent starts on the same port.
            _agent.Start();
            Assert.True(_agent.IsRunning);
        }
    }
}
