/*
 * Extends the shared configuration manager for use inside the service. A file watcher reloads and
 * applies the settings whenever a .settings file under the settings directory is written. Saving
 * settings pauses that watcher so the service's own write doesn't trigger a reload, and afterwards
 * tells connected clients, through WCFService, to reload. StartWatchToConfigFile must run before
 * StopWatchToConfigFile or SavePersistingSettings, since both use the watcher it creates.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using TFTPServer.Foundation.Definitions;
using TFTPServer.InfrastructureServices;
using TFTPWindowsService.Properties;

namespace TFTPWindowsService
{
    public class ServiceConfigurationManager : ConfigurationManager
    {
        #region [CONSTRUCTOR...]
        public ServiceConfigurationManager(ILogger logger, IFileManager fileManager, ISecurityManager securityManager, ITFTPServer tftpServer, IRemoteAgent agent) :
            base(logger, fileManager, securityManager, tftpServer, agent)
        {
            // Marks the base manager as running inside the service; the flag is inherited from the
            // base class.
            _isRunningAsService = true;
        }
        #endregion

        #region [FIELDS...]
        FileSystemWatcher _settingsFileWathcer;
        /// <summary>
        /// Write time of the last handled change, one value shared by all watched files; MinValue
        /// lets the first event through.
        /// </summary>
        private DateTime _lastConfigurationChangedTime = DateTime.MinValue;
        #endregion


        #region [PUBLIC METHODS...]
        public void StartWatchToConfigFile()
        {
            // Watches every *.settings file in the settings directory and its subdirectories,
            // reacting only to last-write changes, which go to ConfigurationFileChanged.
            _settingsFileWathcer = new FileSystemWatcher(SettingsDirectoryPath, "*.settings");
            _settingsFileWathcer.EnableRaisingEvents = true;
            _settingsFileWathcer.IncludeSubdirectories = true;
            _settingsFileWathcer.NotifyFilter = NotifyFilters.LastWrite;
            _settingsFileWathcer.Changed += ConfigurationFileChanged;
        }


        /// <summary>
        /// Pauses and detaches the handler but keeps the watcher; calling this before
        /// StartWatchToConfigFile throws because the watcher is still null.
        /// </summary>
        public void StopWatchToConfigFile()
        {
            _settingsFileWathcer.EnableRaisingEvents = false;
            _settingsFileWathcer.Changed -= ConfigurationFileChanged;
        }


        public override void SavePersistingSettings(string fileName)
        {
            // Pausing before the write keeps the service from reloading its own save; this runs
            // outside the try, so without a prior StartWatchToConfigFile the save fails before
            // anything is written.
            _settingsFileWathcer.EnableRaisingEvents = false;

            try
            {
                base.SavePersistingSettings(fileName);

                // Reached only if the base save didn't throw, so clients are asked to reload only
                // settings that were actually written.
                SendConfigurationChanged();
            }
            finally
            {
                // Watching resumes even when the save fails.
                _settingsFileWathcer.EnableRaisingEvents = true;
            }
        }
        #endregion

        #region [PRIVATE METHODS...]
        // Mono raises a watcher's events on several threads at once; one at a time, a save's
        // further events find its write time already handled instead of loading and applying the
        // same settings object concurrently.
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void ConfigurationFileChanged(object sender, FileSystemEventArgs e)
        {
            FileInfo fileInfo = new FileInfo(e.FullPath);

            // One save can raise several Changed events carrying the same write time; the later
            // ones stop here. Example: two events both reporting write time T load and apply the
            // settings once.
            if (fileInfo.LastWriteTime.Equals(_lastConfigurationChangedTime))
            {
                return;
            }

            // Recorded before loading, so a file that fails to load is not retried until its write
            // time changes again.
            _lastConfigurationChangedTime = fileInfo.LastWriteTime;

            try
            {
                LoadPersistingSettings();
            }
            catch (Exception ex)
            {
                string log = string.Format(Resources.TFTPService_InitializeEnvironment_Error_on_InitializeEnvironment_on_configurationManager_LoadPersistingSettings______0_, ex.Message);

                SaveLog(log, LogMessageType.Error);

                // Only logged: nothing above a watcher event handler would catch it, and the
                // settings in force stay until the file loads again.
                return;
            }

            try
            {
                // Runs only after a successful load; an apply failure is logged the same way and
                // not rethrown.
                ApplySettings();
            }
            catch (Exception ex)
            {
                string log = string.Format(Resources.TFTPService_InitializeEnvironment_Error_on_InitializeEnvironment_on_configurationManager_ApplySettings______0_, ex.Message);

                SaveLog(log, LogMessageType.Error);
            }
        }


        /// <summary>
        /// Notify all connected clients that the global configuration manager was changed.
        /// </summary>
        [Localizable(false)]
        private void SendConfigurationChanged()
        {
            // Skips the broadcast when no client is registered; reading IsClientConnected also
            // runs WCFService's static constructor on first use, which opens the WCF host.
            if (WCFService.IsClientConnected == true)
            {
                // Broadcast runs on a task so the save doesn't wait on client callback calls.
                Task.Factory.StartNew(WCFService.SendReloadSettings);
            }
        }


        /// <summary>
        /// Prefixes the message with the service report format and routes it by type; without a
        /// logger, or for any other type value, the message is dropped.
        /// </summary>
        private void SaveLog(string message, LogMessageType messType)
        {
            string log = string.Format(Resources.TFTPService_SaveLog_ServiceReport___0_, message);

            switch (messType)
            {
                case LogMessageType.Info:
                    if (_logger != null)
                    {
                        _logger.AddInformation(log);
                    }
                    break;

                case LogMessageType.Error:
                    if (_logger != null)
                    {
                        _logger.AddError(log);
                    }
                    break;
            }
        }
        #endregion
    }
}
