/*
 * Tests of the Windows service host. A class fixture saves settings and calls the service's
 * non-public OnStart on a thread of its own. The test methods then run in name order, Job1 to
 * Job7, and drive the service through TFTP, the settings file, WCF clients and custom commands.
 * The order matters: Job4 terminates the server and subscribes a WCF client whose handlers keep
 * filling the static lists that later tests read, Job6 stops the service, and Job7 starts it
 * again. Each test's Dispose waits for its sessions to end and writes a dump of the state to the
 * test output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using TFTPServer.Foundation.Definitions;
using TFTPServer.InfrastructureServices;
using TFTPServer.InfrastructureServices.TFTPServiceReference;
using TFTPServer.NetworkOperationsManager;
using TFTPWindowsService;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;
using Server = TFTPServer.NetworkOperationsManager.TFTPServer;

namespace TFTPServer.Tests
{
    /// <summary>
    /// Runs the test methods by name: the service's WCF host is static and closes for good on stop.
    /// </summary>
    public class ByNameOrderer : ITestCaseOrderer
    {
        /// <summary>
        /// Sorting by name puts Job1 to Job7 in number order only while each number is a single
        /// digit.
        /// </summary>
        public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
        {
            return testCases.OrderBy(t => t.TestMethod.Method.Name);
        }
    }

    /// <summary>
    /// One TFTPService for the class, started as the service manager does, on a thread of its own.
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        private readonly MachineState _machine = new MachineState();
        public readonly string EventLogFolder;
        internal readonly TFTPService Service;
        public readonly ConfigurationManager Settings;
        public readonly List<string> ServiceLog = new List<string>();

        public ServiceFixture()
        {
            try
            {
                EventLogFolder = _machine.NewFolder();
                // Points Mono's event log at files under EventLogFolder, which EventLogText reads
                // back.
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + EventLogFolder);
                // This manager has its own server and agent; it writes the settings file that the
                // service loads and, in later tests, rewrites it.
                var server = new Server(new FileManager(), new Logger(), new SecurityManager());
                Settings = new ConfigurationManager(new Logger(), new FileManager(), new SecurityManager(), server, new RemoteAgent.RemoteAgent(server, new UdpSocketFactory(), new Logger()));
                var settings = Settings.ServerSettings;
                settings.RootFolder = _machine.NewFolder();
                settings.BindingIP = settings.RemoteAgentInterface = "127.0.0.1";
                settings.BindingPort = TestEnvironment.FreeUdpPort();
                settings.RemoteAgentPort = TestEnvironment.FreeUdpPort();
                settings.IsRemoteAgentEnabled = true;
                // A session left behind by a failed test ends within seconds.
                settings.Timeout = settings.MaxRetransmit = 2;
                // Globally only downloads are allowed, but the loopback range allows uploads as
                // well, which Job2's upload depends on.
                settings.TransferPermissions = FileTransferPermissions.DownloadsOnly;
                settings.IPPermissions.Add(new IPPermission { StartAddress = IPAddress.Parse("127.0.0.1"), EndAddress = IPAddress.Parse("127.0.0.1"), IsDownloadsAllowed = true, IsUploadsAllowed = true });
                // Saved to the default file before the service starts, so OnStart loads these
                // values, as Job1 checks with the port.
                Settings.SavePersistingSettings();

                Service = new TFTPService();
                // The string array is wrapped in an object array so that it reaches OnStart as its
                // single argument instead of being spread over params.
                Call("OnStart", new object[] { new string[0] });
                // Subscribed only after OnStart, once the service's logger can be resolved.
                RecordLog(Resolve<ILogger>(), ServiceLog);
            }
            catch
            {
                _machine.Dispose();
                throw;
            }
        }

        public static void RecordLog(ILogger logger, List<string> lines)
        {
            logger.Messages.CollectionChanged += (s, e) => { lock (lines) lines.AddRange(e.NewItems.Cast<ILogMessage>().Select(m => m.Message)); };
        }

        /// <summary>
        /// Invokes a non-public instance method of the service by reflection on a new thread and
        /// waits for that thread to finish.
        /// </summary>
        public void Call(string method, params object[] args)
        {
            var thread = new Thread(() => typeof(TFTPService).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Service, args));
            thread.Start();
            thread.Join();
        }

        public T Resolve<T>()
        {
            // Every lookup goes through the process-wide IoCContainer.Instance, not through a
            // container of the test's own.
            return IoCContainer.Instance.Resolve<T>();
        }

        public string EventLogText()
        {
            // Joins the text of every .log file under the event log folder, subfolders included.
            return string.Join("\n", Directory.GetFiles(EventLogFolder, "*.log", SearchOption.AllDirectories).Select(File.ReadAllText));
        }

        public void Dispose()
        {
            try
            {
                // OnStop ends the log file, so a service that has not stopped yet still writes it.
                if (Resolve<ILogger>().IsSaveToFile) Service.Stop();
            }
            finally
            {
                _machine.Dispose();
            }
        }
    }

    /// <summary>
    /// The jobs share one service through the fixture and run in the order ByNameOrderer sets.
    /// </summary>
    [TestCaseOrderer("TFTPServer.Tests.ByNameOrderer", "TFTPServer.Tests")]
    public class TFTPServiceTests : IClassFixture<ServiceFixture>, IDisposable
    {
        private readonly ServiceFixture _fixture;
        private readonly ITestOutputHelper _output;
        /// <summary>
        /// Static, because xunit builds a new test class instance for each test while the
        /// subscription made in Job4 keeps writing to these lists, and Job6 reads ClientStatuses.
        /// </summary>
        private static readonly Logger ClientLogger = new Logger { IsInformationShown = true };
        /// <summary>
        /// The client-side server object that the WCF subscription in Job4 fills with the service's
        /// sessions.
        /// </summary>
        private static readonly Server ClientMirror = new Server(new FileManager(), ClientLogger, new SecurityManager());
        private static readonly List<TFTPServerStatus> ClientStatuses = new List<TFTPServerStatus>();
        private static readonly List<string> ClientActions = new List<string>();
        private static readonly List<ITFTPSession> ClientSessions = new List<ITFTPSession>();
        private static readonly List<string> ClientLog = new List<string>();

        public TFTPServiceTests(ServiceFixture fixture, ITestOutputHelper output)
        {
            _fixture = fixture;
            _output = output;
        }

        /// <summary>
        /// Shows the state with a failed test's output. The next test starts only after this one's
        /// sessions have ended.
        /// </summary>
        public void Dispose()
        {
            _output.WriteLine(State("the end of the test"));
            // Waits up to 15 seconds; the failure message carries the state dump.
            Assert.True(TestEnvironment.WaitFor(() => Server.Sessions.Count == 0, 15000), State("sessions ended"));
        }

        private static bool ClientHas(Func<ITFTPSession, bool> session)
        {
            // ClientSessions is guarded by the ClientActions lock, which the session handler in
            // Job4 holds while adding to both lists.
            lock (ClientActions) return ClientSessions.Any(session);
        }

        private static bool Logged(string text)
        {
            lock (ClientLog) return ClientLog.Any(m => m.Contains(text));
        }

        private string State(string waitedFor)
        {
            // Takes all four locks in one fixed order, so the dump reads every list at the same
            // moment.
            lock (ClientStatuses) lock (ClientActions) lock (ClientLog) lock (_fixture.ServiceLog)
                return "Waited for: " + waitedFor + "\nServer: " + Server.Status + " on port " + Server.ListenPort + ", client statuses: " + string.Join(",", ClientStatuses)
                       + "\nClient's session actions: " + string.Join(",", ClientActions) + "\nWCFService.IsClientConnected: " + WCFService.IsClientConnected
                       + "\nClient's log:\n" + string.Join("\n", ClientLog) + "\nService's log:\n" + string.Join("\n", _fixture.ServiceLog)
                       + "\nService's event log:\n" + _fixture.EventLogText();
        }

        private ITFTPServer Server
        {
            // Resolved on every access rather than stored.
            get { return _fixture.Resolve<ITFTPServer>(); }
        }

        [Fact]
        public void Job1_Start_LoadsAppliesAndStartsServerAndAgent()
        {
            // OnStart has loaded the saved settings, started the server and the agent, turned on
            // file logging and written the start message to the logger and the event log.
            Assert.Equal(TFTPServerStatus.Run, Server.Status);
            Assert.Equal(_fixture.Settings.ServerSettings.BindingPort, Server.ListenPort);
            Assert.True(_fixture.Resolve<IRemoteAgent>().IsRunning);
            Assert.Contains("TFTP server started", _fixture.EventLogText());
            var logger = _fixture.Resolve<ILogger>();
            Assert.True(logger.IsSaveToFile);
            Assert.Contains(logger.Messages, m => m.Message.Contains("TFTP server started"));
        }

        [Fact]
        public void Job2_Tftp_DownloadsAndUploadsWithSettings()
        {
            var root = _fixture.Settings.ServerSettings.RootFolder;
            File.WriteAllText(Path.Combine(root, "served.txt"), "served");
            using (var client = new TftpClient(Server.ListenPort))
            {
                Assert.Equal("served", System.Text.Encoding.ASCII.GetString(client.Get("served.txt")));
                // 700 bytes go up as one 512-byte block and a last block of 188 bytes.
                Assert.True(client.Put("uploaded.txt", new byte[700]));
            }
            // The file can appear before it is fully written, so the wait also checks its length.
            Assert.True(TestEnvironment.WaitFor(() => File.Exists(Path.Combine(root, "uploaded.txt")) && new FileInfo(Path.Combine(root, "uploaded.txt")).Length == 700));
        }

        [Fact]
        public void Job3_SettingsFile_ChangeIsReloadedAndApplied()
        {
            var port = TestEnvironment.FreeUdpPort();
            // Only the settings file changes; the service must notice the change and reload and
            // apply the new port within 10 seconds.
            _fixture.Settings.ServerSettings.BindingPort = port;
            _fixture.Settings.SavePersistingSettings();
            Assert.True(TestEnvironment.WaitFor(() => Server.ListenPort == port, 10000));
            File.WriteAllText(Path.Combine(_fixture.Settings.ServerSettings.RootFolder, "moved.txt"), "moved");
            // The port is set before the restart that binds it.
            Assert.True(TestEnvironment.WaitFor(() =>
            {
                using (var client = new TftpClient(port))
                    try { return client.Get("moved.txt") != null; } catch (System.Net.Sockets.SocketException) { return false; }
            }, 15000));
        }

        [Fact]
        public void Job4_Wcf_FirstClientStartsServerAndReceivesNotifications()
        {
            // Terminating first lets the test see the server return to Run when the first WCF
            // client subscribes.
            Server.Terminate();
            ServiceCallbacks.OnStatusChanged += (s, e) => { lock (ClientStatuses) ClientStatuses.Add(e.Status); };
            // The client's own manager, with no remote agent, which the settings notifications
            // keep up to date.
            var clientSettings = new ConfigurationManager(new Logger(), new FileManager(), new SecurityManager(), ClientMirror, null);
            // From a thread without xunit's synchronization context, which WCF would post callbacks to.
            var subscriber = new Thread(() => ServiceCallbacks.SubscribeToNotifications(ClientLogger, ClientMirror, clientSettings));
            subscriber.Start();
            subscriber.Join();
            Assert.True(TestEnvironment.WaitFor(() => { lock (ClientStatuses) return Server.Status == TFTPServerStatus.Run && ClientStatuses.Contains(TFTPServerStatus.Run); }, 10000), State("status Run"));

            // Records each change to the client's session list and each session added, under the
            // ClientActions lock.
            ClientMirror.Sessions.CollectionChanged += (s, e) =>
            {
                lock (ClientActions)
                {
                    ClientActions.Add(e.Action.ToString());
                    if (e.NewItems != null) ClientSessions.AddRange(e.NewItems.Cast<ITFTPSession>());
                }
            };
            ServiceFixture.RecordLog(ClientLogger, ClientLog);
            // Each notification is sent on a task of its own, so their order is not fixed: each
            // step waits for the notification before it to reach the client.
            File.WriteAllBytes(Path.Combine(_fixture.Settings.ServerSettings.RootFolder, "progress.bin"), new byte[1000]);
            using (var client = new TftpClient(Server.ListenPort))
            {
                IPEndPoint session;
                // 1000 bytes make two blocks, 512 and 488. After block 1 is acked and block 2
                // received, the client's session shows Processed at 512, and acking block 2 ends
                // the transfer.
                client.Send(TftpClient.Request(1, "progress.bin"), new IPEndPoint(IPAddress.Loopback, Server.ListenPort));
                client.Receive(out session);
                Assert.True(TestEnvironment.WaitFor(() => ClientHas(m => m.FileName == "progress.bin")), State("session Add"));
                client.Send(new byte[] { 0, 4, 0, 1 }, session);
                client.Receive(out session);
                Assert.True(TestEnvironment.WaitFor(() => ClientHas(m => m.FileName == "progress.bin" && m.Processed == 512)), State("progress 512"));
                client.Send(new byte[] { 0, 4, 0, 2 }, session);
            }
            Assert.True(TestEnvironment.WaitFor(() => ClientMirror.Sessions.Count == 0), State("session Remove"));
            Assert.True(TestEnvironment.WaitFor(() => Logged("progress.bin: Download finished")), State("log line"));

            // A save made through the service's own configuration manager has to reach the
            // client's settings by a reload notification.
            var service = _fixture.Resolve<ServiceConfigurationManager>();
            service.ServerSettings.Timeout = 3;
            service.SavePersistingSettings();
            Assert.True(TestEnvironment.WaitFor(() => clientSettings.ServerSettings.Timeout == 3), State("reload"));

            // A second WCF client registers and is then aborted without unregistering, so it stays
            // in the callback list until a send to it fails.
            var dropped = new WCFServiceClient(new InstanceContext(new ServiceCallbacks()));
            dropped.RegisterToListen();
            Assert.True(TestEnvironment.WaitFor(() => CallbackCount() == 2), State("second client"));
            dropped.Abort();
            // One notification at a time, until a send to the dropped client fails and removes it.
            var logger = _fixture.Resolve<ILogger>();
            // At most ten log messages are sent, each followed by up to a second of waiting for
            // the count to drop from 2 to 1.
            for (int i = 0; i < 10 && CallbackCount() == 2; i++)
            {
                logger.AddError("after drop " + i);
                TestEnvironment.WaitFor(() => CallbackCount() == 1, 1000);
            }
            Assert.True(CallbackCount() == 1 && WCFService.IsClientConnected, State("dropped client removed"));
            logger.AddError("still connected");
            Assert.True(TestEnvironment.WaitFor(() => Logged("still connected")), State("log after drop"));
            // The server still serves files after the dropped client has been removed.
            using (var client = new TftpClient(Server.ListenPort))
                Assert.NotNull(client.Get("progress.bin"));
        }

        private static int CallbackCount()
        {
            // Reads WCFService's private static callback list by reflection to count the
            // registered clients.
            return ((System.Collections.ICollection)typeof(WCFService).GetField("_clientCallbacks", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Count;
        }

        /// <summary>
        /// A one-block download held open by not acking its data packet, so exactly one session
        /// stays in the server's list.
        /// </summary>
        private void HoldDownload(TftpClient client, out IPEndPoint session)
        {
            File.WriteAllBytes(Path.Combine(_fixture.Settings.ServerSettings.RootFolder, "held.bin"), new byte[100]);
            client.Send(TftpClient.Request(1, "held.bin"), new IPEndPoint(IPAddress.Loopback, Server.ListenPort));
            client.Receive(out session);
            Assert.True(TestEnvironment.WaitFor(() => Server.Sessions.Count == 1));
        }

        [Fact]
        public void Job5_SoftStopCancel_ResumesServer()
        {
            using (var client = new TftpClient(Server.ListenPort))
            {
                IPEndPoint session;
                HoldDownload(client, out session);
                // With a session open, custom command 128 leaves the server in PendingStop, and
                // 129 returns it to Run.
                _fixture.Call("OnCustomCommand", 128);
                Assert.Equal(TFTPServerStatus.PendingStop, Server.Status);
                _fixture.Call("OnCustomCommand", 129);
                Assert.Equal(TFTPServerStatus.Run, Server.Status);
                client.Send(new byte[] { 0, 4, 0, 1 }, session);
                // Acking the only block ends the session. After a short pause the server must
                // still be running, so the cancelled stop did not happen when the last session
                // ended.
                Assert.True(TestEnvironment.WaitFor(() => Server.Sessions.Count == 0));
            }
            Thread.Sleep(300);
            Assert.Equal(TFTPServerStatus.Run, Server.Status);
        }

        [Fact]
        public void Job6_SoftStop_DrainsThenStopsService()
        {
            using (var client = new TftpClient(Server.ListenPort))
            {
                IPEndPoint session;
                HoldDownload(client, out session);
                _fixture.Call("OnCustomCommand", 128);
                Assert.Equal(TFTPServerStatus.PendingStop, Server.Status);
                // This ack ends the last session, which completes the pending stop: the service
                // then ends file logging, stops the server and the agent, and notifies the WCF
                // client.
                client.Send(new byte[] { 0, 4, 0, 1 }, session);
            }
            Assert.True(TestEnvironment.WaitFor(() => !_fixture.Resolve<ILogger>().IsSaveToFile));
            Assert.Equal(TFTPServerStatus.Stop, Server.Status);
            Assert.False(_fixture.Resolve<IRemoteAgent>().IsRunning);
            // ClientStatuses is still being filled by the subscription made in Job4.
            Assert.True(TestEnvironment.WaitFor(() => { lock (ClientStatuses) return ClientStatuses.Last() == TFTPServerStatus.Stop; }));
            Assert.Contains("WCF service stoped", _fixture.EventLogText());
        }

        [Fact]
        public void Job7_SoftStopWithoutSessions_StopsServiceAtOnce()
        {
            // Started again after Job6's stop, without the WCF channel, which closes for good.
            _fixture.Call("OnStart", new object[] { new string[0] });
            Assert.Equal(TFTPServerStatus.Run, Server.Status);
            // With no sessions open, command 128 stops everything inside the call, so the checks
            // right after it need no waiting.
            _fixture.Call("OnCustomCommand", 128);
            Assert.False(_fixture.Resolve<ILogger>().IsSaveToFile);
            Assert.Equal(TFTPServerStatus.Stop, Server.Status);
        }
    }
}
