/*
 * Integration tests for the configuration manager. They change ServerSettings, save and reload
 * them, and apply them to a live server, file manager, security manager, logger and remote agent.
 * The effects are then checked over loopback sockets and in the log file. Each instance builds its
 * own server, agent and manager in the constructor and shuts them down in Dispose, so every test
 * starts with fresh components but uses the same settings folder. A second class checks that the
 * IoC container returns one singleton for both an interface and its class.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using TFTPServer.Foundation.Definitions;
using TFTPServer.InfrastructureServices;
using TFTPServer.NetworkOperationsManager;
using Xunit;
using Server = TFTPServer.NetworkOperationsManager.TFTPServer;

namespace TFTPServer.Tests
{
    public class ConfigurationManagerTests : IDisposable
    {
        private readonly Logger _logger = new Logger();
        private readonly FileManager _files = new FileManager();
        private readonly SecurityManager _security = new SecurityManager();
        private readonly Server _server;
        private readonly RemoteAgent.RemoteAgent _agent;
        private readonly ConfigurationManager _manager;
        /// <summary>
        /// A random name per instance keeps this test's settings file apart from others in the
        /// settings folder; Dispose deletes it again.
        /// </summary>
        private readonly string _fileName = Guid.NewGuid().ToString("N") + ".settings";
        private readonly MachineState _machine = new MachineState();

        public ConfigurationManagerTests()
        {
            _server = new Server(_files, _logger, _security);
            _agent = new RemoteAgent.RemoteAgent(_server, new UdpSocketFactory(), _logger);
            _manager = new ConfigurationManager(_logger, _files, _security, _server, _agent);
        }

        /// <summary>
        /// The server, agent and file log are shut down before the settings file is deleted; the
        /// finally block still disposes the machine state if any of those steps throws.
        /// </summary>
        public void Dispose()
        {
            try
            {
                _server.Terminate();
                _agent.Stop();
                _logger.EndSaveToFile();
                File.Delete(Path.Combine(_manager.SettingsDirectoryPath, _fileName));
            }
            finally
            {
                _machine.Dispose();
            }
        }

        [Fact]
        public void SaveAndLoad_RestoreChangedSettings()
        {
            var settings = _manager.ServerSettings;
            settings.BindingPort = 6969;
            settings.RootFolder = _machine.NewFolder();
            settings.FileConflictResolve = FileNamesConflictResolve.SendError;
            settings.IPPermissions.Add(new IPPermission { StartAddress = IPAddress.Parse("10.0.0.1"), EndAddress = IPAddress.Parse("10.0.0.9"), IsDownloadsAllowed = true });
            settings.IPPermissions.Add(new IPPermission { StartAddress = IPAddress.Parse("10.0.1.1"), EndAddress = IPAddress.Parse("10.0.1.9") });
            settings.RemoteAgentIPPermissions.Add(new RemoteAgentIPPermission { StartAddress = IPAddress.Parse("127.0.0.1"), EndAddress = IPAddress.Parse("127.0.0.2") });
            settings.RemoteAgentIPPermissions.Add(new RemoteAgentIPPermission { StartAddress = IPAddress.Parse("127.0.0.5"), EndAddress = IPAddress.Parse("127.0.0.6") });
            _manager.SavePersistingSettings(_fileName);

            var other = new ConfigurationManager(_logger, _files, new SecurityManager(), _server, _agent);
            var before = other.ServerSettings;
            other.LoadPersistingSettings(_fileName);
            // Loading copies the saved values into the existing settings object instead of
            // replacing it, so code holding the old reference sees the loaded values.
            Assert.Same(before, other.ServerSettings);
            Assert.Equal(0, settings.CompareTo(other.ServerSettings));

            // Loading a file that does not exist leaves the settings as they were, so they still
            // equal the saved ones.
            other.LoadPersistingSettings("missing-" + _fileName);
            Assert.Equal(0, settings.CompareTo(other.ServerSettings));
            // Only the second agent range's end address changes, yet CompareTo becomes non-zero,
            // so the lists are compared entry by entry and not just by count.
            other.ServerSettings.RemoteAgentIPPermissions[1].EndAddress = IPAddress.Parse("127.0.0.7");
            Assert.NotEqual(0, settings.CompareTo(other.ServerSettings));
        }

        [Fact]
        public void ApplySettings_ReachesServerFilesSecurityLoggerAndAgent()
        {
            var settings = _manager.ServerSettings;
            settings.BindingIP = "127.0.0.1";
            settings.BindingPort = TestEnvironment.FreeUdpPort();
            settings.RootFolder = _machine.NewFolder();
            settings.LogDetailsLevel = LoggingDetailsLevel.Error;
            var logFile = Path.Combine(_manager.SettingsDirectoryPath, "TFTPServer.log");
            // Only bytes written after this offset are read back at the end, so lines left by
            // earlier runs can neither satisfy nor fail the assertions.
            long logStart = File.Exists(logFile) ? new FileInfo(logFile).Length : 0; // the log file is appended to by every run
            // The first apply runs at Error level, and the test expects the start line for this
            // first port to be missing from the log file.
            _manager.ApplySettings();
            _server.Run();
            var firstPortLine = "Interface 127.0.0.1, Port " + settings.BindingPort;

            var root = _machine.NewFolder();
            File.WriteAllText(Path.Combine(root, "new.txt"), "new root");
            settings.RootFolder = root;
            settings.BindingPort = TestEnvironment.FreeUdpPort();
            settings.IsDirFileUsed = true;
            settings.IsUploadLimitUsed = true;
            settings.UploadLimitSize = 1;
            settings.LogDetailsLevel = LoggingDetailsLevel.Information;
            settings.IsRemoteAgentEnabled = true;
            settings.RemoteAgentInterface = "127.0.0.1";
            settings.RemoteAgentPort = TestEnvironment.FreeUdpPort();
            var finished = new ManualResetEventSlim();
            // Set when the logger records the end of the download; each change is taken to add one
            // message, read from NewItems[0].
            _logger.Messages.CollectionChanged += (s, e) => { if (((ILogMessage)e.NewItems[0]).Message.Contains("new.txt: Download finished")) finished.Set(); };
            bool applied = false;
            _manager.NewSettingsApplied += (s, e) => applied = true;
            // The second apply moves the running server to a new port and root folder, turns on
            // dir.txt, the upload limit and the remote agent, and raises NewSettingsApplied.
            _manager.ApplySettings();

            Assert.True(applied);
            using (var client = new TftpClient(settings.BindingPort))
                Assert.Equal("new root", System.Text.Encoding.ASCII.GetString(client.Get("new.txt")));
            // The session logs its end after the client has its last block.
            Assert.True(finished.Wait(5000));
            Assert.True(_files.EnableDirTxt);
            // UploadLimitSize is counted in megabytes: a setting of 1 becomes 1024 * 1024 =
            // 1,048,576 bytes on the file manager.
            Assert.Equal(1024 * 1024, _files.UploadFileSizeLimit);
            Assert.True(_agent.IsRunning);
            using (var remote = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                // With this timeout, Receive throws after 5 seconds of silence instead of hanging
                // the test.
                remote.Client.ReceiveTimeout = 5000;
                remote.Send(new byte[] { 100, 200, 1 }, 3, new IPEndPoint(IPAddress.Loopback, settings.RemoteAgentPort));
                var from = new IPEndPoint(IPAddress.Any, 0);
                byte[] reply;
                do reply = remote.Receive(ref from); while (reply[1] == 203); // session updates may come first
                Assert.Equal(new byte[] { 100, 201, 1 }, reply);
            }

            // A range covering the client with no download flag set makes the next download fail,
            // which shows that the security manager received the new list.
            settings.IPPermissions.Add(new IPPermission { StartAddress = IPAddress.Parse("127.0.0.1"), EndAddress = IPAddress.Parse("127.0.0.1") });
            settings.IsRemoteAgentEnabled = false;
            // Disabling the agent in settings and applying them again stops it.
            _manager.ApplySettings();
            using (var client = new TftpClient(settings.BindingPort))
                Assert.Null(client.Get("new.txt"));
            Assert.False(_agent.IsRunning);

            // File logging is ended before the file is read back from the logStart offset.
            _logger.EndSaveToFile();
            var log = System.Text.Encoding.UTF8.GetString(File.ReadAllBytes(logFile).Skip((int)logStart).ToArray());
            Assert.Contains("new.txt: Download finished", log);
            Assert.DoesNotContain(firstPortLine, log);
        }
    }

    /// <summary>
    /// Checks that after RegisterAsSingleton, Resolve returns one instance whether asked for by
    /// interface or by class, and that RegisterInstance hands back the registered object itself.
    /// </summary>
    public class IoCContainerTests
    {
        [Fact]
        public void RegisterAsSingleton_GivesOneInstanceForInterfaceAndClass()
        {
            var container = new IoCContainer();
            container.RegisterAsSingleton<ILogger, Logger>();
            container.RegisterAsSingleton<IFileManager, FileManager>();
            container.RegisterAsSingleton<ISecurityManager, SecurityManager>();
            container.RegisterInstance(typeof(IIoCContainer), container);

            Assert.Same(container.Resolve<ILogger>(), container.Resolve<Logger>());
            Assert.Same(container, container.Resolve<IIoCContainer>());
        }
    }
}
