/*
 * Drives the settings dialog over one ITFTPServerSettings instance: commands edit the IP and
 * remote-agent permission lists, pick the root folder, reset to defaults and close the window
 * through a CloseWindowMessage carrying an accept flag. Permission dialogs are requested with
 * Messenger.Default.Send, whose registered receivers run before Send returns, so the sender reads
 * Result straight afterwards. Installing or uninstalling the service follows one order: ask the
 * user, terminate the server, call ServiceManager, store the outcome in IsServiceInstalled, save
 * the persisting settings and restart the process.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using TFTPServer.Foundation.BaseObjects;
using TFTPServer.Foundation.Definitions;
using TFTPServer.InfrastructureServices;
using TFTPServer.UI.Messages;
using TFTPServer.UI.Properties;
using TFTPServer.UI.Services;
using TFTPServer.UI.ViewInterfaces;

namespace TFTPServer.UI.ViewModel
{
	public class SettingsViewModel : ObservableObject
	{
		private readonly IConfigurationManager _configurationManager;
		private readonly IFolderBrowserDialogService _folderService;
		private readonly ISettingsView _view;
		private readonly ILogger _logger;
		private readonly IMessageBoxService _messageBoxService;
		private readonly ITFTPServer _tftpServer;
		private readonly IRemoteAgent _agent;
		/// <summary>
		/// Built once for the ServerSettings property and reused by every change notification from
		/// its setter.
		/// </summary>
		private static readonly System.ComponentModel.PropertyChangedEventArgs SettingsChangeArgs
			= PropertyHelper.CreateArgs<SettingsViewModel>(x => x.ServerSettings);

		private ITFTPServerSettings _settings;
		public ITFTPServerSettings ServerSettings
		{
			get { return _settings; }
			set
			{
				// Compares references, so assigning the instance already held raises no
				// PropertyChanged.
				if (_settings != value)
				{
					_settings = value;
					OnPropertyChanged(SettingsChangeArgs);
				}
			}
		}

		private ICommand _browseRootFolderCommand;
		private ICommand _addPermissionCommand;
		private ICommand _editPermissionCommand;
		private ICommand _removePermissionCommand;
		private ICommand _applyDefaultSettingsCommand;
		private ICommand _okCommand;
		private ICommand _cancelCommand;
		private ICommand _installServiceCommand;
		private ICommand _removeRemoteAgentIPPermission;
		private ICommand _addRemoteAgentIPPermission;
		private ICommand _uninstallServiceCommand;

		public SettingsViewModel(IConfigurationManager configurationManager,
								 IFolderBrowserDialogService folderBrowserDialogService,
								 ISettingsView view,
								 ILogger logger,
								 IMessageBoxService messageBoxService,
								 ITFTPServer tftpServer,
								 IRemoteAgent agent)
		{
			_configurationManager = configurationManager;
			_view = view;
			_folderService = folderBrowserDialogService;
			_logger = logger;
			_messageBoxService = messageBoxService;
			_tftpServer = tftpServer;
			_agent = agent;
		}

		public List<string> AvailableIpBindings
		{
			get
			{
				var ipBindings = new List<string>();
				ipBindings.Add("(All assigned)");
				var localhost = Dns.GetHostEntry(Dns.GetHostName());
				ipBindings.AddRange(localhost.AddressList.
								    Where(address => address.AddressFamily == AddressFamily.InterNetwork)
								    .Select(address => address.ToString()));

				return ipBindings;
			}
		}

		/// <summary>
		/// Returns a new list on each read, so changes to one returned list do not carry into the
		/// next.
		/// </summary>
		public List<int> AvailableDataPacketSizes
		{
			get
			{
				return new List<int> { 512, 1024, 2048, 4096 };
			}
		}

		public ICommand BrowseRootFolderCommand
		{

			get
			{
				return _browseRootFolderCommand ?? (_browseRootFolderCommand = new RelayCommand(BrowseRootFolderExecute,
				() => true, Resources.SettingsViewModel_BrowseRootFolderCommand_Browse));
			}

		}

		/// <summary>
		/// ServerSettings must be assigned before this runs. The picker opens at the current root
		/// folder, and RootFolder changes only when ShowDialog returns true, so false or null
		/// leaves it as it was.
		/// </summary>
		private void BrowseRootFolderExecute()
		{
			_folderService.Description = Resources.SettingsViewModel_BrowseRootFolderExecute_Select_path_for_the_new_root_folder_of_TFTP_Server;
			_folderService.InitialDirectory = ServerSettings.RootFolder;
			var dialogResult = _folderService.ShowDialog();
			if (dialogResult != null && dialogResult.Value)
			{
				ServerSettings.RootFolder = _folderService.SelectedFolder;
			}
		}

		public ICommand AddPermissionCommand
		{
			get
			{
				return _addPermissionCommand ??
				      (_addPermissionCommand = new RelayCommand(AddPermissionExecute,
				       (Func<bool>)null, Resources.SettingsViewModel_AddPermissionCommand_Add));
			}
		}

		/// <summary>
		/// The dialog edits a new, empty permission; it joins IPPermissions only when a receiver
		/// set Result to true, while false or the untouched null default adds nothing.
		/// </summary>
		private void AddPermissionExecute()
		{
			var permission = new IPPermission();
			var message = new ShowIPPermissionDialogMessage(permission, Resources.SettingsViewModel_AddPermissionExecute_Add_IP_Permission);
			Messenger.Default.Send(message);
			if (message.Result != null)
			{
				if (message.Result.Value)
				{
					ServerSettings.IPPermissions.Add(message.Permission);
				}
			}
		}

		public ICommand EditPermissionCommand
		{
			get
			{
				return _editPermissionCommand ??
					  (_editPermissionCommand = new RelayCommand<IPPermission>(EditPermissionExecute,
					   new Predicate<IPPermission>(EditPermissionCanExecute), Resources.SettingsViewModel_EditPermissionCommand_Edit));
			}
		}

		private void EditPermissionExecute(IPPermission parameter)
		{
			// The dialog works on a separate instance built from the selection, so its edits reach
			// the list only through the field copy below and only when Result is true.
			var copy = new IPPermission(parameter);
			var message = new ShowIPPermissionDialogMessage(copy, Resources.SettingsViewModel_EditPermissionExecute_Edit_IP_Permission);
			Messenger.Default.Send(message);
			if (message.Result != null)
			{
				if (message.Result.Value)
				{
					// IndexOf uses IPPermission's equality to find the listed entry; when none
					// matches (-1) the edit is discarded without notice.
					var index = ServerSettings.IPPermissions.IndexOf(parameter);
					if (index != -1)
					{
						var compareToSource = message.Permission;
						// The four edited fields are copied onto the existing instance instead of
						// replacing it, so the collection keeps holding the same object reference.
						var current = ServerSettings.IPPermissions[index];
						current.StartAddress = compareToSource.StartAddress;
						current.EndAddress = compareToSource.EndAddress;
						current.IsDownloadsAllowed = compareToSource.IsDownloadsAllowed;
						current.IsUploadsAllowed = compareToSource.IsUploadsAllowed;
					}
				}
			}
		}

		/// <summary>
		/// Enabled only when a permission is selected and the list is not empty;
		/// RemovePermissionCanExecute applies the same rule.
		/// </summary>
		private bool EditPermissionCanExecute(IPPermission parameter)
		{
			return ServerSettings.IPPermissions.Count != 0 && parameter != null;
		}

		public ICommand RemovePermissionCommand
		{
			get
			{
				return _removePermissionCommand ??
					  (_removePermissionCommand = new RelayCommand<IPPermission>(RemovePermissionExecute,
					   new Predicate<IPPermission>(RemovePermissionCanExecute), Resources.SettingsViewModel_RemovePermissionCommand_Remove));
			}
		}

		private void RemovePermissionExecute(IPPermission parameter)
		{
			if (ServerSettings.IPPermissions.Contains(parameter))
			{
				ServerSettings.IPPermissions.Remove(parameter);
			}
		}

		private bool RemovePermissionCanExecute(IPPermission parameter)
		{
			return ServerSettings.IPPermissions.Count != 0 && parameter != null;
		}

		public ICommand ApplyDefaultSettingsCommand
		{
			get
			{
				return _applyDefaultSettingsCommand ??
					  (_applyDefaultSettingsCommand = new RelayCommand(ApplyDefaultSettingsExecute,
					   new Func<bool>(ApplyDefaultSettingsCanExecute), Resources.SettingsViewModel_ApplyDefaultSettingsCommand_Default));
			}
		}

		/// <summary>
		/// Reset runs only when the user answers OK to the confirmation box.
		/// </summary>
		private void ApplyDefaultSettingsExecute()
		{
			var message = Resources.SettingsViewModel_ApplyDefaultSettingsExecute_All_options_will_be_reset_to_their_default_values__Are_you_sure_you_want_to_proceed_;
			var dialogShow = _messageBoxService.ShowOkCancel(message.ToString());
			if (dialogShow)
			{
				ServerSettings.Reset();
			}
		}

		private bool ApplyDefaultSettingsCanExecute()
		{
			bool returnValue = false;
			// Enabled only while the current settings differ from the defaults: a CompareTo result
			// of 0 counts as equal and disables the command. The cast needs ServerSettings to
			// implement IComparable, otherwise it throws InvalidCastException.
			returnValue = ((IComparable)ServerSettings).CompareTo(_configurationManager.DefaultServerSettings) != 0;
			return returnValue;
		}

		public ICommand OkCommand
		{
			get
			{
				return _okCommand ??
					  (_okCommand = new RelayCommand(OkExecute,
					   new Func<bool>(OkCanExecute), Resources.SettingsViewModel_OkCommand_OK));
			}
		}

		private void OkExecute()
		{
			Messenger.Default.Send(new CloseWindowMessage(_view.ViewName, true));
		}

		/// <summary>
		/// OK is enabled only while the view reports no form errors.
		/// </summary>
		private bool OkCanExecute()
		{
			return !_view.FormHasErrors;
		}	

		public ICommand CancelCommand
		{
			get
			{
				return _cancelCommand ??
					  (_cancelCommand = new RelayCommand(CancelExecute,
					   () => true, Resources.SettingsViewModel_CancelCommand_Cancel));
			}
		}

		private void CancelExecute()
		{
			Messenger.Default.Send(new CloseWindowMessage(_view.ViewName, false));
		}

		/// <summary>
		/// Assigned from outside; nothing in this class sets or reads it.
		/// </summary>
		public ICommand ShowHelpCommand
		{
			get;
			set;
		}

        public ICommand InstallServiceCommand
        {
            get
            {
                return _installServiceCommand ?? (_installServiceCommand = new RelayCommand(InstallServiceExecute,
                    new Func<bool>(CanInstallServiceExecute), Resources.SettingsViewModel_InstallServiceCommand_Install_TFTP_Server_as_a_service));
            }
        }

		public ICommand RemoveRemoteAgentIPPermission
		{
			get
			{
				return _removeRemoteAgentIPPermission ??
					  (_removeRemoteAgentIPPermission = new RelayCommand<RemoteAgentIPPermission>(RemoveRemoteAgentIPPermissionExecute,
							new Predicate<RemoteAgentIPPermission>(RemoveRemoteAgentPermissionCanExecute), 
							Resources.SettingsViewModel_RemovePermissionCommand_Remove));
			}
		}

		/// <summary>
		/// Removes the entry only if present; the predicate below disables the command for an empty
		/// list or no selection.
		/// </summary>
		private void RemoveRemoteAgentIPPermissionExecute(RemoteAgentIPPermission parameter)
		{
			if (ServerSettings.RemoteAgentIPPermissions.Contains(parameter))
			{
				ServerSettings.RemoteAgentIPPermissions.Remove(parameter);
			}
		}

		private bool RemoveRemoteAgentPermissionCanExecute(RemoteAgentIPPermission parameter)
		{
			return ServerSettings.RemoteAgentIPPermissions.Count != 0 && parameter != null;
		}

		public ICommand AddRemoteAgentIPPermission
		{
			get
			{
				return _addRemoteAgentIPPermission ??
				  (_addRemoteAgentIPPermission = new RelayCommand<RemoteAgentIPPermission>(AddRemoteAgentIPPermissionExecute,
				   (Predicate<RemoteAgentIPPermission>)null, Resources.SettingsViewModel_AddPermissionCommand_Add));
			}
		}

		/// <summary>
		/// The command parameter is ignored; the dialog always starts from a new permission, which
		/// is added only on a true Result.
		/// </summary>
		private void AddRemoteAgentIPPermissionExecute(RemoteAgentIPPermission parameter)
		{
			var permission = new RemoteAgentIPPermission();
			var message = new ShowRemoteAgentIPPermissionDialogMessage(permission, Resources.SettingsViewModel_AddRemoteAgentIPPermissionExecute_Add_Remote_Agent_IP_Permission);
			Messenger.Default.Send(message);
			if (message.Result != null)
			{
				if (message.Result.Value)
				{
					ServerSettings.RemoteAgentIPPermissions.Add(message.Permission);
				}
			}
		}

        /// <summary>
        /// Nothing runs if the user cancels the prompt. IsServiceInstalled takes the procedure's
        /// outcome even when it fails, and saving the persisting settings and restarting happen
        /// only after a successful install.
        /// </summary>
        private void InstallServiceExecute()
        {
            bool preparation = false;
			preparation = InstallServicePreparation();
            if (preparation)
            {
                ServerSettings.IsServiceInstalled = InstallServiceProcedure();
                if (ServerSettings.IsServiceInstalled)
                {
                    _configurationManager.SavePersistingSettings();
                    RestartApplication();
                }
            } 
        }

	    /// <summary>
	    /// Shows one OK/Cancel prompt and returns the answer; active sessions add a line to the
	    /// prompt, but both branches ask the same way. Any exception is reported in an information
	    /// box and false is returned, since result is assigned only by the prompt call.
	    /// </summary>
	    private bool InstallServicePreparation()
		{
			bool result = false;
				try
				{
					var installText = new StringBuilder();
					installText.AppendLine(Resources.SettingsViewModel_InstallServicePreparation_You_are_about_to_install_TFTP_Server_to_run_as_a_service_);
					installText.AppendLine(Resources.SettingsViewModel_InstallServicePreparation_To_complete_the_action_the_application_need_to_be_restarted_);
					installText.AppendLine(Resources.SettingsViewModel_InstallServicePreparation_Please_click_OK_to_restart_it_now_);
					if (_tftpServer.Sessions.Count != 0)
					{
						installText.AppendLine(Resources.SettingsViewModel_InstallServicePreparation_Server_is_currently_waiting_for_active_transmissions_to_be_completed_and_then_stops__Do_you_want_to_terminate_active_transmissions_immidiately_);
						result = _messageBoxService.ShowOkCancel(installText.ToString());
					}
					else
					{
						result = _messageBoxService.ShowOkCancel(installText.ToString());
					}
				}
				catch (Exception ex)
				{
					var infoText = string.Format(Resources.SettingsViewModel_InstallServicePreparation_Service_was_installed_successfully__but_when_exception_occured___0_, ex.Message);
					var userResponse = _messageBoxService.ShowInformationOk(infoText);
					if (userResponse)
					{
						return result;
					}
				}
			return result;
		}

		/// <summary>
		/// Returns true only if every step through ServiceManager.InstallService completes without
		/// throwing; each catch reports the failure and returns false whatever the user answers.
		/// </summary>
		private bool InstallServiceProcedure()
		{
			bool result = false;
			try
			{
				// The service binds the TFTP port, the agent's port and the log file, so this
				// process releases them first, as uninstall does.
				_tftpServer.Terminate();
				_agent.Stop();
				_logger.EndSaveToFile();
				ServiceManager.InstallService();
				result = true;
			}
			catch (System.Security.SecurityException ex)
			{
				// Security and invalid-operation failures are traced and reported as missing
				// rights; other exceptions are shown with their message.
				System.Diagnostics.Trace.TraceError(ex.Message);
				var infoText = Resources.SettingsViewModel_InstallServiceProcedure_You_do_not_have_enough_rights_to_install_service_on_your_system__Please__refer_to_the_help_to_solve_this_issue;
					var userResponse = _messageBoxService.ShowInformationOk(infoText);
					if (userResponse)
					{
						return result;
					}
			}
			catch (InvalidOperationException ex)
			{
				System.Diagnostics.Trace.TraceError(ex.Message);
					var infoText = Resources.SettingsViewModel_InstallServiceProcedure_You_might_not_have_enough_rights_to_install_service_on_your_system__Please__refer_to_the_help_to_solve_this_issue;
					var userResponse = _messageBoxService.ShowInformationOk(infoText);
					if (userResponse)
					{
						return result;
					}
			}
			catch (Exception ex)
			{
				var infoText = string.Format(Resources.SettingsViewModel_InstallServiceProcedure_Service_was_not_installed_successfully__Exception_occured___0_, ex.Message);
				var userResponse = _messageBoxService.ShowInformationOk(infoText);
				if (userResponse)
				{
					return result;
				}
			}
			return result;
		}

		private void SessionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (_tftpServer.Sessions.Count == 0)
			{
				ExitApplication();
			}
		}

		private void ExitApplication()
		{
			try
			{
				_tftpServer.Sessions.CollectionChanged -= SessionsCollectionChanged;
				Application.Current.Shutdown();
			}
			catch
			{
				Environment.Exit(0);
			}

		}

		/// <summary>
		/// Derives the executable path by swapping the executing assembly's module name inside its
		/// location for the current process name. The new instance is launched with the argument
		/// dontCheckExist from the Exit handler, so it starts only once Shutdown raises Exit.
		/// </summary>
		[System.ComponentModel.Localizable(false)]
		private void RestartApplication()
		{
			try
			{
				var currentProcess = Assembly.GetExecutingAssembly();
				var currentLocation = currentProcess.Location;
				var currentName = currentProcess.ManifestModule.Name;
				var otherName = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
				// A process name ending in vshost gets that suffix replaced by exe: Server.vshost
				// becomes Server.exe.
				if (otherName.EndsWith("vshost"))
				{
					otherName = otherName.Replace("vshost", "exe");
				}
				var path = currentLocation.Replace(currentName, otherName);
				Application.Current.Exit += (e, p) => System.Diagnostics.Process.Start(path, "dontCheckExist");
				Application.Current.Shutdown();

			}
			catch (Exception ex)
			{
				// On any failure the exception is shown, then the user is asked to restart by
				// hand; confirming ends the process with exit code 0.
				MessageBox.Show(ex.Message + ex);
				var infoText = Resources.SettingsViewModel_RestartApplication_Please__restart_application;
					var userResponse = _messageBoxService.ShowInformationOk(infoText);
					if (userResponse)
					{
						Environment.Exit(0);
					}
			}
		}

        /// <summary>
        /// Enabled exactly when ServiceManager reports the service can be installed;
        /// CanUninstallServiceExecute mirrors this for removal.
        /// </summary>
        private bool CanInstallServiceExecute()
        {
            bool isAvailable = ServiceManager.CanServiceBeInstalled();
            return isAvailable;
        }

        public ICommand UninstallServiceCommand
        {
            get
            {
                return _uninstallServiceCommand ?? (_uninstallServiceCommand = new RelayCommand(UninstallServiceExecute,
                    new Func<bool>(CanUninstallServiceExecute), Resources.SettingsViewModel_UninstallServiceCommand_Uninstall_TFTP_Server_as_a_service));
            }
        }

        /// <summary>
        /// IsServiceInstalled is the negation of the procedure's success, so a failed uninstall
        /// leaves it true. Unlike install, the log file is closed only after a successful service
        /// call, between saving the settings and restarting.
        /// </summary>
        private void UninstallServiceExecute()
        {
            bool preparation = false;
            preparation = UninstallServicePreparation();
            if (preparation)
            {
                ServerSettings.IsServiceInstalled = !UninstallServiceProcedure();
                if (!ServerSettings.IsServiceInstalled)
                {
                    _configurationManager.SavePersistingSettings();
                    _logger.EndSaveToFile();
                    RestartApplication();
                }
            }
        }

        /// <summary>
        /// Builds the same prompt as install with the uninstall line first and returns the
        /// OK/Cancel answer; exceptions are not caught here.
        /// </summary>
        private bool UninstallServicePreparation()
        {
            bool result = false;
            var uninstallText = new StringBuilder();
            uninstallText.AppendLine(Resources.SettingsViewModel_UninstallServicePreparation_You_are_about_to_uninstall_TFTP_Server_to_run_as_a_service_);
            uninstallText.AppendLine(Resources.SettingsViewModel_InstallServicePreparation_To_complete_the_action_the_application_need_to_be_restarted_);
            uninstallText.AppendLine(Resources.SettingsViewModel_InstallServicePreparation_Please_click_OK_to_restart_it_now_);
            if (_tftpServer.Sessions.Count != 0)
            {
                uninstallText.AppendLine(Resources.SettingsViewModel_InstallServicePreparation_Server_is_currently_waiting_for_active_transmissions_to_be_completed_and_then_stops__Do_you_want_to_terminate_active_transmissions_immidiately_);
                result = _messageBoxService.ShowOkCancel(uninstallText.ToString());
            }
            else
            {
                result = _messageBoxService.ShowOkCancel(uninstallText.ToString());
            }
            return result;
        }

        /// <summary>
        /// Only the TFTP server is terminated before the uninstall call. Returns true only if
        /// UninstallService completes, and every catch traces the error, shows a message and
        /// returns false whatever the user answers.
        /// </summary>
        private bool UninstallServiceProcedure()
        {
            bool result = false;
            try
            {
                _tftpServer.Terminate();
                ServiceManager.UninstallService();
                result = true;
            }
            catch (System.Security.SecurityException ex)
            {
                System.Diagnostics.Trace.TraceError(ex.Message);
                // The security message embeds the exception text through its format placeholder.
                var infoText = string.Format(Resources.SettingsViewModel_UninstallServiceProcedure_You_do_not_have_enough_rights_to_uninstall_service_on_your_system___0__Please__refer_to_the_help_to_solve_this_issue, ex.Message);
                var userResponse = _messageBoxService.ShowInformationOk(infoText);
                if (userResponse)
                {
                    return result;
                }
            }
            catch (InvalidOperationException ex)
            {
                System.Diagnostics.Trace.TraceError(ex.Message);
                var infoText = Resources.SettingsViewModel_UninstallServiceProcedure_You_might_not_have_enough_rights_to_uninstall_service_on_your_system__Please__refer_to_the_help_to_solve_this_issue;
                var userResponse = _messageBoxService.ShowInformationOk(infoText);
                if (userResponse)
                {
                    return result;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(ex.Message);
                var infoText = string.Format(Resources.SettingsViewModel_UninstallServiceProcedure_Service_was_not_uninstalled_successfully__Exception_occured___0_, ex.Message);
                var userResponse = _messageBoxService.ShowInformationOk(infoText);
                if (userResponse)
                {
                    return result;
                }
            }
            return result;
        }

        private bool CanUninstallServiceExecute()
        {
            bool isAvailable = ServiceManager.CanServiceBeUninstalled();
            return isAvailable;
        }
	}
}
