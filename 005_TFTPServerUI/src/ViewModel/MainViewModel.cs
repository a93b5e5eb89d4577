/*
 * Backs the main window of the server UI. It exposes the server, its settings and the accumulated
 * log text as bindable properties, along with lazily created commands for starting, stopping and
 * exiting, hiding into the tray, and opening help, folders and the settings dialog. The
 * constructor subscribes to the logger's message collection and to the server's session
 * collection. New log messages are appended to LogText, which then asks the view to refresh its
 * log on the UI thread, and session changes recount uploads and downloads to drive the tray
 * tooltip. Showing and hiding the window go through Messenger messages carrying the view's name,
 * and the settings dialog goes through a message that carries its result back. Stop and Exit share
 * one flag, so only one of their confirmation dialogs can run at a time.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Navigation;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using TFTPServer.Foundation.BaseObjects;
using TFTPServer.Foundation.Definitions;
using TFTPServer.InfrastructureServices;
using TFTPServer.UI.Messages;
using TFTPServer.UI.Properties;
using TFTPServer.UI.Services;
using TFTPServer.UI.ViewInterfaces;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;

namespace TFTPServer.UI.ViewModel
{
    [Localizable(false)]
    public class MainViewModel : ObservableObject
    {
        /// <summary>
        /// Help topic IDs passed to the compiled help file; ShowHelpExecute maps tab names to them
        /// and falls back to the welcome topic.
        /// </summary>
        private const string mainHelpID = "100";
        private const string securityHelpID = "101";
        private const string logsHelpID = "102";
        private const string advancedHelpID = "103";
        private const string welcomeHelpID = "104";
        private const string whatsConfiguredID = "105";
        /// <summary>
        /// Target opened through Explorer when the image is clicked.
        /// </summary>
        private const string defaultAdLink = "http://www.monitoring.example/";
        /// <summary>
        /// Executable started to open folders and addresses; each caller catches a failure to start
        /// it.
        /// </summary>
        private const string explorer = "explorer.exe";

        private readonly IMainView _view;
        private readonly IConfigurationManager _configurationManager;
        private readonly ILogger _logger;
        private readonly IMessageBoxService _msgBoxService;

        /// <summary>
        /// Set while StopServerExecute or ExitApplicationExecute shows its dialog, so a second
        /// invocation of either returns at once instead of opening another dialog; their finally
        /// blocks reset it.
        /// </summary>
        private bool _isCommandWithModalDialogExecuting;
        /// <summary>
        /// Stays false until the first load that the view accepts completes; from then on
        /// BrowserNavigatingExecute sends every navigation out to Explorer.
        /// </summary>
        private bool _browserLoaded;

        #region Change work progress informationArgs

        /// <summary>
        /// Each event args instance is built once per class and reused for every notification of
        /// its property.
        /// </summary>
        private static readonly PropertyChangedEventArgs TrayToolTipTextChangeArgs = PropertyHelper.CreateArgs<MainViewModel>(x => x.TrayToolTipText);
        private string _trayToolTipText;

        #endregion

        #region Change Sessions count informationArgs

        private static readonly PropertyChangedEventArgs CurrentlyUploadingCountChangeArgs = PropertyHelper.CreateArgs<MainViewModel>(x => x.CurrentlyUploadingCount);
        private int _currentlyUploadingCount;
        private static readonly PropertyChangedEventArgs CurrentlyDownloadingCountChangeArgs = PropertyHelper.CreateArgs<MainViewModel>(x => x.CurrentlyDownloadingCount);
        private int _currentlyDownloadingCount;
        #endregion

        #region Change settings informationArg

        private static readonly PropertyChangedEventArgs ServerSettingsChangeArgs = PropertyHelper.CreateArgs<MainViewModel>(x => x.ServerSettings);

        #endregion

        #region Change log text informationArg

        private static readonly PropertyChangedEventArgs LogTextChangeArgs = PropertyHelper.CreateArgs<MainViewModel>(x => x.LogText);
        /// <summary>
        /// Typed as object but filled with strings: MessagesCollectionChanged appends to it and
        /// ClearLogExecute empties it.
        /// </summary>
        private object _logText;

        #endregion

        public MainViewModel(IConfigurationManager configurationManager, ILogger logger, IMainView view, IMessageBoxService messageBoxService, ITFTPServer tftpServer)
        {
            // The fields are assigned before the event subscriptions below, because both handlers
            // use them.
            _view = view;
            _configurationManager = configurationManager;
            _logger = logger;
            _msgBoxService = messageBoxService;
            TFTPServer = tftpServer;
            _view.ShowImage();
            // From here on, every added log message lands in LogText and every session change
            // recounts the transfer counts.
            _logger.Messages.CollectionChanged += MessagesCollectionChanged;
            TFTPServer.Sessions.CollectionChanged += SessionsCollectionChanged;
        }

        public IMessageBoxService MessageBoxService
        {
            get { return _msgBoxService; }
        }

        #region TrayToolTipText Property

        public string TrayToolTipText
        {
            get
            {
                // The text is rebuilt from both counts on each read, so a value passed to the
                // setter is replaced at the next read. Placeholder {0} is the upload count and {1}
                // the download count; for example, 1 upload and 3 downloads read "3 files
                // downloading, 1 file uploading".
                if (CurrentlyUploadingCount == 1 && CurrentlyDownloadingCount == 1)
                {
                    _trayToolTipText = string.Format("{1} file downloading, {0} file uploading", CurrentlyUploadingCount, CurrentlyDownloadingCount);
                }
                else if (CurrentlyUploadingCount == 1 && CurrentlyDownloadingCount != 1)
                {
                    _trayToolTipText = string.Format("{1} files downloading, {0} file uploading", CurrentlyUploadingCount, CurrentlyDownloadingCount);
                }
                else if (CurrentlyUploadingCount != 1 && CurrentlyDownloadingCount == 1)
                {
                    _trayToolTipText = string.Format("{1} file downloading, {0} files uploading", CurrentlyUploadingCount, CurrentlyDownloadingCount);
                }
                else if (CurrentlyUploadingCount != 1 && CurrentlyDownloadingCount != 1)
                {
                    _trayToolTipText = string.Format("{1} files downloading, {0} files uploading", CurrentlyUploadingCount, CurrentlyDownloadingCount);
                }
                return _trayToolTipText;
            }
            set
            {
                if (_trayToolTipText != value)
                {
                    _trayToolTipText = value;
                    OnPropertyChanged(TrayToolTipTextChangeArgs);
                }
            }
        }

        #endregion

        #region CurrentlyUploadingCount Property

        /// <summary>
        /// Operation progress information
        /// </summary>
        public int CurrentlyUploadingCount
        {
            get
            {
                return _currentlyUploadingCount;
            }
            set
            {
                if (_currentlyUploadingCount != value)
                {
                    _currentlyUploadingCount = value;
                    // The tooltip change is raised too, because its text depends on this count.
                    OnPropertyChanged(CurrentlyUploadingCountChangeArgs);
                    OnPropertyChanged(TrayToolTipTextChangeArgs);
                }
            }
        }

        #endregion

        #region CurrentlyDownloadingCount Property

        public int CurrentlyDownloadingCount
        {
            get
            {
                return _currentlyDownloadingCount;
            }
            set
            {
                if (_currentlyDownloadingCount != value)
                {
                    _currentlyDownloadingCount = value;
                    // As with uploads, the tooltip is notified along with the count.
                    OnPropertyChanged(CurrentlyDownloadingCountChangeArgs);
                    OnPropertyChanged(TrayToolTipTextChangeArgs);
                }
            }
        }

        #endregion

        #region ServerSettings Property

        /// <summary>
        /// There is no backing field: reads and writes go straight to the configuration manager,
        /// and a notification is raised only when the reference differs.
        /// </summary>
        public ITFTPServerSettings ServerSettings
        {
            get
            {
                return _configurationManager.ServerSettings;
            }
            set
            {
                if (_configurationManager.ServerSettings != value)
                {
                    _configurationManager.ServerSettings = value;
                    OnPropertyChanged(ServerSettingsChangeArgs);
                }
            }
        }

        #endregion

        #region LogText Property

        public object LogText
        {
            get
            {
                return _logText;
            }
            set
            {
                // Compared by reference; each append builds a new string, so every append raises a
                // notification.
                if (_logText != value)
                {
                    _logText = value;
                    OnPropertyChanged(LogTextChangeArgs);
                    // The view refresh runs on the UI thread, directly if already there and
                    // otherwise queued, so callers on other threads never touch the view
                    // themselves.
                    DispatcherHelper.CheckBeginInvokeOnUI(() => _view.UpdateLogView());
                }
            }
        }

        #endregion

        /// <summary>
        /// Set once in the constructor; its Sessions collection feeds SessionsCollectionChanged and
        /// its Status enables or disables the start and stop commands.
        /// </summary>
        public ITFTPServer TFTPServer { get; private set; }

        #region ViewLoadedCommand

        private ICommand _viewLoadedCommand;

        public ICommand ViewLoadedCommand
        {
            get
            {
                // Each command is created on its first read, and the same instance is returned
                // afterwards.
                return _viewLoadedCommand
                    ?? (_viewLoadedCommand = new RelayCommand(ViewLoadedCommandExecute, () => true));
            }
        }

        private void ViewLoadedCommandExecute()
        {
            // Hands HideIntoTrayCommand, keyed by this view's name, to whichever recipient handles
            // WireClosingCommandMessage.
            Messenger.Default.Send(new WireClosingCommandMessage(_view.ViewName, HideIntoTrayCommand));
        }

        #endregion

        #region RestoreFromTrayCommand

        private ICommand _restoreFromTrayCommand;

        public ICommand RestoreFromTrayCommand
        {
            get
            {
                return _restoreFromTrayCommand
                    ?? (_restoreFromTrayCommand = new RelayCommand(RestoreFromTrayExecute, () => true, Resources.MainViewModel_RestoreFromTrayCommand_Open));
            }
        }

        private void RestoreFromTrayExecute()
        {
            // Asks the message recipient to show the window named by this view.
            Messenger.Default.Send(new ShowWindowMessage(_view.ViewName));
        }

        #endregion

        #region BrowseRootFolderCommand

        private ICommand _browseRootFolderCommand;

        public ICommand BrowseRootFolderCommand
        {
            get
            {
                return _browseRootFolderCommand
                    ?? (_browseRootFolderCommand = new RelayCommand(BrowseRootFolderExecute, () => true, Resources.MainViewModel_BrowseRootFolderCommand_Browse_Root_Folder));
            }
        }

        private void BrowseRootFolderExecute()
        {
            try
            {
                // Opens the configured root folder in Explorer; if the start throws, the error is
                // traced and logged and nothing else changes.
                Process.Start(explorer, ServerSettings.RootFolder);
            }
            catch (Exception e)
            {
                Trace.TraceError(e.Message);
                _logger.AddError(Resources.MainViewModel_BrowseRootFolderExecute_Can_not_open_a_folder_with_the_log_file);
            }

        }

        #endregion

        #region StartServerCommand

        private ICommand _startServerCommand;

        public ICommand StartServerCommand
        {
            get
            {
                return _startServerCommand
                    ?? (_startServerCommand = new RelayCommand(StartServerExecute, StartServerCanExecute, Resources.MainViewModel_StartServerCommand_Start));
            }
        }

        private void StartServerExecute()
        {
            try
            {
                TFTPServer.Run();
            }
            catch (System.Net.Sockets.SocketException e)
            {
                // A socket error while starting is reported as a busy port; the trace line keeps
                // the exception, its message and the socket error code.
                _logger.AddError(Resources.TFTPServer_Run_Port_is_busy__Server_can_not_be_started___);
                Trace.TraceError(e + " " + e.Message + " " + e.SocketErrorCode);
            }
            catch (Exception e)
            {
                // Any other failure gets the generic start error.
                Trace.TraceError(e.Message);
                _logger.AddError(Resources.TFTPTool_Start_Error_starting_server_on_startup_);
            }

        }

        private bool StartServerCanExecute()
        {
            // Enabled in every status except Running, including while waiting for shutdown.
            return !(TFTPServer.Status == TFTPServerStatus.Running);
        }

        #endregion

        #region StopServerCommand

        private ICommand _stopServerCommand;

        public ICommand StopServerCommand
        {
            get
            {
                return _stopServerCommand
                    ?? (_stopServerCommand = new RelayCommand(StopServerExecute, StopServerCanExecute, Resources.MainViewModel_StopServerCommand_Stop));
            }
        }

        private void StopServerExecute()
        {
            // Ignored while this command or the exit command already has a dialog open.
            if (_isCommandWithModalDialogExecuting)
                return;

            try
            {
                _isCommandWithModalDialogExecuting = true;

                // With no sessions there is nothing to wait for, so the server is terminated
                // without asking.
                if (TFTPServer.Sessions.Count == 0)
                {
                    TFTPServer.Terminate();
                    return;
                }

                bool ok;

                // A stop is already pending; the user can only choose to end the remaining
                // transfers now, and Cancel leaves the pending stop as it is.
                if (TFTPServer.Status == TFTPServerStatus.WaitingForShutdown)
                {
                    ok = _msgBoxService.ShowOkCancel(Resources.MainViewModel_StopServerExecute_Server_is_currently_waiting_for_active_transmissions_to_be_completed_and_then_stops__Do_you_want_to_terminate_active_transmissions_immidiately_);
                    if (ok)
                        TFTPServer.Terminate();
                    return;
                }

                bool result;
                // When ShowSoftStop returns true, result picks Terminate if true or Stop if false;
                // when it returns false, the server is left running.
                if (_msgBoxService.ShowSoftStop(null, out result))
                {
                    if (result)
                        TFTPServer.Terminate();
                    else
                        TFTPServer.Stop();
                }
            }
            finally
            {
                // Runs on every return path above and on exceptions, so the guard never stays set.
                _isCommandWithModalDialogExecuting = false;
            }
        }

        private bool StopServerCanExecute()
        {
            // Enabled in every status except Stopped.
            return !(TFTPServer.Status == TFTPServerStatus.Stopped);
        }

        #endregion

        #region ExitApplicationCommand

        private ICommand _exitApplicationCommand;

        public ICommand ExitApplicationCommand
        {
            get
            {
                return _exitApplicationCommand
                    ?? (_exitApplicationCommand = new RelayCommand(ExitApplicationExecute, null, Resources.MainViewModel_ExitApplicationCommand_Exit));
            }
        }

        private void ExitApplicationExecute()
        {
            // Same guard as in StopServerExecute, shared through one flag.
            if (_isCommandWithModalDialogExecuting)
                return;

            try
            {
                _isCommandWithModalDialogExecuting = true;

                // Both the prompt text and the shutdown path depend on whether the service is
                // installed.
                var isServerInstalled = ServiceManager.IsServiceInstalled();

                var text = isServerInstalled ? Resources.MainViewModel_ExitApplicationExecute_ : Resources.MainViewModel_ExitApplicationExecute_Are_you_sure_you_want_to_Exit_TFTP_Server__;

                var okClose = _msgBoxService.ShowYesNo(text);
                if (okClose)
                {
                    // The in-process server is terminated only when no service is installed; with
                    // a service installed, the application shuts down without calling Terminate.
                    if (!isServerInstalled)
                    {
                        TFTPServer.Terminate();
                    }

                    System.Windows.Application.Current.Shutdown();
                }
            }
            finally
            {
                _isCommandWithModalDialogExecuting = false;
            }
        }

        #endregion

        #region HideIntoTrayCommand

        private ICommand _hideIntoTrayCommand;

        public ICommand HideIntoTrayCommand
        {
            get
            {
                return _hideIntoTrayCommand
                    ?? (_hideIntoTrayCommand = new RelayCommand(HideIntoTrayExecute));
            }
        }

        private void HideIntoTrayExecute()
        {
            // Asks the message recipient to hide the window named by this view;
            // ViewLoadedCommandExecute wires this command to the window's closing.
            Messenger.Default.Send(new HideWindowMessage(_view.ViewName));
        }

        #endregion

        #region ShowHelpCommand

        private ICommand _showHelpCommand;

        public ICommand ShowHelpCommand
        {
            get
            {
                return _showHelpCommand
                    ?? (_showHelpCommand = new RelayCommand<string>(ShowHelpExecute, null, Resources.MainViewModel_ShowHelpCommand_Help));
            }
        }

        [Localizable(false)]
        private static void ShowHelpExecute(string parameter)
        {
            // Any parameter not listed below, including null, keeps the welcome topic; for
            // example, "tabiLogs" selects topic 102 and "tabiMain" selects topic 100.
            var helpID = welcomeHelpID;

            switch (parameter)
            {
                case "tabiMain":
                    helpID = mainHelpID;
                    break;
                case "tabiSecurity":
                    helpID = securityHelpID;
                    break;
                case "tabiLogs":
                    helpID = logsHelpID;
                    break;
                case "tabiAdvanced":
                    helpID = advancedHelpID;
                    break;
                case "tabiWhatsConfigured":
                    helpID = whatsConfiguredID;
                    break;
            }

            const HelpNavigator helpNavigator = HelpNavigator.TopicId;

            // Opens the help file at a relative path on the chosen topic ID, with no parent
            // control.
            Help.ShowHelp(null, @"help\TFTPServer.chm", helpNavigator, helpID);
        }

        #endregion

        #region ShowSettingsCommand

        private ICommand _showSettingsCommand;

        public ICommand ShowSettingsCommand
        {
            get
            {
                return _showSettingsCommand
                    ?? (_showSettingsCommand = new RelayCommand(ShowSettingsExecute, () => true, Resources.MainViewModel_ShowSettingsCommand_Options));
            }
        }

        private void ShowSettingsExecute()
        {
            // The dialog edits a clone, so cancelling leaves the live settings untouched.
            var clone = (ITFTPServerSettings)ServerSettings.Clone();

            var message = new ShowSettingsDialogMessage(clone, ShowHelpCommand);

            // Result and Settings are read as soon as Send returns, so the message's recipient has
            // to fill them in while handling it.
            Messenger.Default.Send(message);

            // If we didn't do anything and just closed the dialog, then don't apply the settings, just return.
            if ((message.Result == null) || (message.Result == false))
                return;

            // Check if the settings were actually changed. If the settings are the same, then don't do anything.
            if (ServerSettings.CompareTo(message.Settings) == 0)
                return;

            // put the new settings into our server settings - which will trigger the UI to update 
            // to the new settings
            ServerSettings = message.Settings;

            // Reached only when the dialog was confirmed and the settings differ, so unchanged
            // settings are neither reapplied nor saved.
            _configurationManager.ApplySettings();

            _configurationManager.SavePersistingSettings();
        }

        #endregion

        #region BrowserLoadCompletedCommand

        private ICommand _browserLoadCompletedCommand;

        public ICommand BrowserLoadCompletedCommand
        {
            get
            {
                return _browserLoadCompletedCommand
                    ?? (_browserLoadCompletedCommand = new RelayCommand<NavigationEventArgs>(BrowserLoadCompletedExecute));
            }
        }

        private void BrowserLoadCompletedExecute(NavigationEventArgs parameter)
        {
            // If the view rejects the loaded content, the browser stays hidden and _browserLoaded
            // stays false, so later navigations still happen inside it.
            if (!_view.CheckContent()) return;
            _view.ShowBrowser();
            _browserLoaded = true;
        }

        #endregion

        #region BrowserNavigatingCommand

        private ICommand _browserNavigatingCommand;

        public ICommand BrowserNavigatingCommand
        {
            get
            {
                return _browserNavigatingCommand
                    ?? (_browserNavigatingCommand = new RelayCommand<NavigatingCancelEventArgs>(BrowserNavigatingExecute));
            }
        }

        private void BrowserNavigatingExecute(NavigatingCancelEventArgs parameter)
        {
            // Before the first accepted load, navigation happens inside the embedded browser;
            // after it, each navigation is cancelled and its address opened through Explorer
            // instead, with failures only traced.
            if (!_browserLoaded) return;
            parameter.Cancel = true;
            try
            {
                Process.Start(explorer, parameter.Uri.ToString());
            }
            catch (Exception e)
            {
                Trace.TraceError(e.Message);
            }
        }

        #endregion

        #region ImageClickCommand

        private ICommand _imageClickCommand;

        public ICommand ImageClickCommand
        {
            get
            {
                return _imageClickCommand
                    ?? (_imageClickCommand = new RelayCommand(ImageClickExecute));
            }
        }

        private static void ImageClickExecute()
        {
            try
            {
                // Static because it uses only constants; a failure to start Explorer is only
                // traced.
                Process.Start(explorer, defaultAdLink);
            }
            catch (Exception e)
            {
                Trace.TraceError(e.Message);
            }
        }

        #endregion

        #region BrowseSettingsFolderCommand

        private ICommand _browseSettingsFolderCommand;

        public ICommand BrowseSettingsFolderCommand
        {
            get
            {
                return _browseSettingsFolderCommand
                    ?? (_browseSettingsFolderCommand = new RelayCommand(BrowseSettingsFolderExecute, () => true, Resources.MainViewModel_BrowseSettingsFolderCommand_Browse_Settings_Folder));
            }
        }

        private void BrowseSettingsFolderExecute()
        {
            var arguments = new StringBuilder();

            try
            {
                // open explorer with a log file selected
                if (File.Exists(_logger.LogFileName))
                {
                    // The /select, switch makes Explorer open the containing folder with the log
                    // file highlighted. File.Exists is false for a null or empty name, which sends
                    // control to the settings directory branch.
                    arguments.Append("/select,");
                    arguments.Append(_logger.LogFileName);

                    // Launch the process
                    Process.Start(explorer, arguments.ToString());
                }
                else
                {
                    // There is no log file, just open the settings file directory
                    arguments.Append(_configurationManager.SettingsDirectoryPath);

                    // Open the folder
                    Process.Start(explorer, arguments.ToString());
                }
            }
            catch (Exception)
            {
                // A failure in either branch is logged as the same error, and the exception itself
                // is discarded.
                _logger.AddError(Resources.MainViewModel_BrowseSettingsFolderExecute_Can_not_open_a_folder_with_the_settings_file);
            }

        }

            #endregion

        #region ClearLogCommand

        private ICommand _clearLogCommand;

        public ICommand ClearLogCommand
        {
            get
            {
                return _clearLogCommand
                    ?? (_clearLogCommand = new RelayCommand(ClearLogExecute, () => true, Resources.MainViewModel_ClearLogCommand_Clear_log_window));
            }
        }

        private void ClearLogExecute()
        {
            try
            {
                // Emptying LogText also triggers a view refresh through its setter.
                LogText = string.Empty;
                // The notice goes through the logger, so if it reaches the Messages collection it
                // becomes the first line of the cleared log.
                _logger.AddInformation(Resources.MainViewModel_ClearLogExecute_Log_window_has_been_cleared_);
            }
            catch (Exception)
            {
                _logger.AddError(Resources.MainViewModel_ClearLogExecute_Can_not_clear_the_log_text);
            }
        }

        #endregion

        #region Events Handling

        private void MessagesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only the added items are appended, each as its string form followed by CRLF; because
            // LogText is an object, the concatenation treats a null value as empty.
            foreach (var logMessage in e.NewItems.Cast<ILogMessage>())
            {
                LogText += logMessage + "\r\n";
            }
        }

        private void SessionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Both counts are recomputed from the whole collection on every change rather than
            // from the changed items; for example, 2 uploads and 1 download give 2 and 1, and the
            // tooltip reads "1 file downloading, 2 files uploading".
            CurrentlyUploadingCount = TFTPServer.Sessions.Count(s => s.SessionType == TFTPSessionType.Upload);
            CurrentlyDownloadingCount = TFTPServer.Sessions.Count(s => s.SessionType == TFTPSessionType.Download);
            // Raised again so bound targets re-read the tooltip even when neither count changed.
            OnPropertyChanged(TrayToolTipTextChangeArgs);
        }

        #endregion
    }
}
