/*
 * Keeps one settings object for the process, stores it as a binary-serialized file in a shared
 * folder, and pushes its values into the file manager, security manager, logger, TFTP server and
 * remote agent. LoadPersistingSettings copies the stored values into the ServerSettings object
 * that the constructor created. After a load or any edit, ApplySettings must run before the
 * services see the change. ApplySettings ends by raising NewSettingsApplied, once every service
 * has been given the new values.
 */
namespace TFTPServer.InfrastructureServices
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Runtime.Serialization.Formatters.Binary;

    using TFTPServer.Foundation.Definitions;

    ///<summary>
    /// Loads, saves and applies the server settings. The panel and the service share one settings
    /// folder; only the process that owns the server (the service, or the panel when no service is
    /// installed) binds the remote agent and writes the log file.
    ///</summary>
    public class ConfigurationManager : IConfigurationManager
    {
        private const string SettingsFileName = "TFTPServer.settings";
        private const string LogFileName = "TFTPServer.log";

        protected readonly ILogger _logger;
        /// <summary>
        /// Only a derived class sets this; while it is false, the process owns the server only when
        /// the settings say no service is installed.
        /// </summary>
        protected bool _isRunningAsService;

        private readonly IFileManager _fileManager;
        private readonly ISecurityManager _securityManager;
        private readonly ITFTPServer _tftpServer;
        private readonly IRemoteAgent _agent;

        public ConfigurationManager(ILogger logger, IFileManager fileManager, ISecurityManager securityManager, ITFTPServer tftpServer, IRemoteAgent agent)
        {
            _logger = logger;
            _fileManager = fileManager;
            _securityManager = securityManager;
            _tftpServer = tftpServer;
            _agent = agent;
            // Holds the defaults until a load or an assignment, so ApplySettings works on a fresh
            // install.
            ServerSettings = new TFTPServerSettings();
        }

        public event EventHandler NewSettingsApplied;

        public ITFTPServerSettings ServerSettings { get; set; }

        public ITFTPServerSettings DefaultServerSettings
        {
            // Returns a new object on each read, so a caller can change it without touching
            // ServerSettings.
            get { return new TFTPServerSettings(); }
        }

        public string SettingsDirectoryPath
        {
            get
            {
                // The common application data folder is shared by all accounts, so the panel and a
                // service under another account open the same files; CreateDirectory does nothing
                // when the folder already exists.
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "TFTPServer");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public void LoadPersistingSettings()
        {
            LoadPersistingSettings(SettingsFileName);
        }

        /// <summary>
        /// Reads the file into the existing ServerSettings object; without a file the current
        /// values stay.
        /// </summary>
        public void LoadPersistingSettings(string fileName)
        {
            string path = Path.Combine(SettingsDirectoryPath, fileName);
            if (!File.Exists(path))
            {
                return;
            }

            using (var stream = File.OpenRead(path))
            {
                // Errors from a damaged file, or from a file that holds another type, are not
                // caught here and reach the caller.
                ServerSettings.GetCopy((ITFTPServerSettings)new BinaryFormatter().Deserialize(stream));
            }
        }

        public void SavePersistingSettings()
        {
            SavePersistingSettings(SettingsFileName);
        }

        public virtual void SavePersistingSettings(string fileName)
        {
            // File.Create replaces any earlier file of that name.
            using (var stream = File.Create(Path.Combine(SettingsDirectoryPath, fileName)))
            {
                new BinaryFormatter().Serialize(stream, ServerSettings);
            }
        }

        public void ApplySettings()
        {
            var settings = ServerSettings;
            // For example, the service process gets true; the panel gets true when no service is
            // installed and false when one is, and then it neither writes the log file nor starts
            // the agent.
            bool ownsServer = _isRunningAsService || !settings.IsServiceInstalled;

            try
            {
                _fileManager.RootFolder = settings.RootFolder;
            }
            catch (FileManagerException ex)
            {
                // A bad root folder is logged, and the remaining settings are still applied.
                _logger.AddError(ex.Message);
            }

            _fileManager.EnableDirTxt = settings.IsDirFileUsed;
            _fileManager.ConflictResolvingWay = settings.FileConflictResolve;
            // Converts megabytes to bytes: a limit of 10 gives 10485760. The value is 0 when the
            // limit is off.
            _fileManager.UploadFileSizeLimit = settings.IsUploadLimitUsed ? settings.UploadLimitSize * 1024 * 1024 : 0;

            _securityManager.GlobalPermissions = settings.TransferPermissions;
            // Passes a new list, so adding or removing entries in the settings later does not
            // change the manager's list.
            _securityManager.IPPermissions = new List<IPPermission>(settings.IPPermissions);

            _logger.IsErrorShown = true;
            _logger.IsInformationShown = settings.LogDetailsLevel != LoggingDetailsLevel.Error;
            // The log file is started once; later applies see IsSaveToFile set and skip this step.
            if (ownsServer && !_logger.IsSaveToFile)
            {
                _logger.LogFileName = Path.Combine(SettingsDirectoryPath, LogFileName);
                _logger.StartSaveToFile();
            }

            _tftpServer.Interface = ParseAddress(settings.BindingIP);
            _tftpServer.ListenPort = settings.BindingPort;
            _tftpServer.TimeOut = settings.Timeout;
            _tftpServer.ResendCount = settings.MaxRetransmit;
            // When the custom options are off, blocks are 512 bytes and the window is one.
            _tftpServer.BlockSize = settings.IsCustomDataPacketSizeUsed ? settings.DataPacketSize : 512;
            _tftpServer.AnticipationWindow = settings.IsAnticipationWindowUsed ? settings.AnticipationWindowSize : 1;
            // A running server restarts to take the new values; a stopped one stays stopped.
            if (_tftpServer.Status == TFTPServerStatus.Running)
            {
                _tftpServer.Restart();
            }

            // Stopped while IsEnabled still holds the value it was started with, since Stop acts
            // only on an enabled agent; started again with the new interface and port.
            _agent.Stop();
            _agent.IsEnabled = settings.IsRemoteAgentEnabled;
            _agent.Interface = ParseAddress(settings.RemoteAgentInterface);
            _agent.Port = settings.RemoteAgentPort;
            _agent.CanConnectAnyIPAddress = settings.RemoteAgentSupportConnectFromAnyIP;
            _agent.IPPermissions = new List<RemoteAgentIPPermission>(settings.RemoteAgentIPPermissions);
            // When the settings name an installed service, the panel leaves the agent stopped.
            if (ownsServer)
            {
                _agent.Start();
            }

            var handler = NewSettingsApplied;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// "(All assigned)", or any text that is not an address, binds to every interface.
        /// </summary>
        private static IPAddress ParseAddress(string text)
        {
            IPAddress address;
            return IPAddress.TryParse(text, out address) ? address : IPAddress.Any;
        }
    }
}
