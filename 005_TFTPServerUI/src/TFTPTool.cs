/*
 * Sets up the TFTP server tool and opens its user interface. Start registers services and views as
 * container singletons and loads and applies the settings. It then builds the main view with its
 * view model and either runs an in-process server or wires a proxy to an installed service, and
 * last gives the configuration manager to the remote agent. The constructor subscribes the dialog
 * handlers to Messenger messages. Each handler resolves a view model and a view, copies the
 * message's data into them, and writes the dialog result back onto the message.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Net.Sockets;
using GalaSoft.MvvmLight.Messaging;
using TFTPServer.Foundation.Definitions;
using TFTPServer.InfrastructureServices;
using TFTPServer.NetworkOperationsManager;
using TFTPServer.RemoteAgent;
using TFTPServer.UI.Messages;
using TFTPServer.UI.ViewModel;
using TFTPServer.UI.Services;
using TFTPServer.UI.View;


namespace TFTPServer.UI
{
	public class TFTPTool : ITool
	{
		private readonly IIoCContainer _container;

		public TFTPTool(IIoCContainer container)
		{
			_container = container;

			ToolName = "TFTP Server";

			// Subscribing here means the dialog messages are handled from construction onward,
			// before Start runs.
			RegisterMessages();
		}

		public UserControl Start()
		{
			try
			{
				//Register the dependencies
				_container.RegisterAsSingleton<IConfigurationManager, ConfigurationManager>();

				_container.RegisterAsSingleton<ILogger, Logger>();

				// This single check picks the ITFTPServer implementation registered below and the
				// startup branch taken later: an installed service gets TFTPServiceProxy,
				// otherwise the in-process server is used.
				bool isServiceInstalled = ServiceManager.IsServiceInstalled();
				if (isServiceInstalled)
				{
					_container.RegisterAsSingleton<ITFTPServer, TFTPServiceProxy>();
				}
				else
				{
					_container.RegisterAsSingleton<ITFTPServer, TFTPServer.NetworkOperationsManager.TFTPServer>();
				}

				_container.RegisterAsSingleton<IFileManager, TFTPServer.InfrastructureServices.FileManager>();

				_container.RegisterAsSingleton<ISecurityManager, TFTPServer.InfrastructureServices.SecurityManager>();

				_container.RegisterAsSingleton<ViewInterfaces.IMainView, View.MainView>();
				_container.RegisterAsSingleton<ViewInterfaces.IIPPermissionView, View.IPPermissionView>();
				_container.RegisterAsSingleton<ViewInterfaces.IRemoteAgentPermissionView, View.RemoteAgentPermissionView>();
				_container.RegisterAsSingleton<ViewInterfaces.ISettingsView, View.SettingsView>();
				_container.RegisterAsSingleton<IUdpSocketFactory, TFTPServer.NetworkOperationsManager.UdpSocketFactory>();
				_container.RegisterAsSingleton<IRemoteAgent, TFTPServer.RemoteAgent.RemoteAgent>();
				_container.RegisterAsSingleton<IMessageBoxService, MessageBoxService>();
				_container.RegisterAsSingleton<IWindowService, WindowService>();
				_container.RegisterAsSingleton<IFolderBrowserDialogService, FolderBrowserDialogService>();

				//Resolve dependencies for Main View, Main ViewModel
				var configManager = _container.Resolve<IConfigurationManager>();
				configManager.LoadPersistingSettings();
				// The live service check overwrites whatever was loaded and is set before
				// ApplySettings runs.
				configManager.ServerSettings.IsServiceInstalled = isServiceInstalled;
				configManager.ApplySettings();

				var logger = _container.Resolve<ILogger>();


				MainView mainView = _container.Resolve<View.MainView>();
				mainView.DataContext = _container.Resolve<ViewModel.MainViewModel>();

				if (!isServiceInstalled)
				{
					try
					{
						// In this branch the container yields the in-process server registered
						// above, and Run starts it.
						var serviceProxy = _container.Resolve<ITFTPServer>();
						serviceProxy.Run();
					}
					catch (SocketException ex) //means that port is busy by another application
					{
						// A busy port is only logged, so Start still returns the main view without
						// a running server.
						logger.AddError(Properties.Resources.TFTPServer_Run_Port_is_busy__Server_can_not_be_started___);
						System.Diagnostics.Trace.TraceError(ex + " " + ex.Message + " " + ex.SocketErrorCode);
					}
					catch (InvalidOperationException ex)
					{
						var vm = _container.Resolve<MainViewModel>();
						// If the user confirms the message box, the whole application shuts down;
						// otherwise Start goes on.
						bool close = vm.MessageBoxService.ShowInformationOk(ex.Message);
						if (close)
						{
							Application.Current.Shutdown();
						}
					}
					catch (Exception ex)
					{
						System.Diagnostics.Trace.TraceError(ex.Message);
						// Any other startup failure is traced and logged, and the UI still opens.
						logger.AddError(Properties.Resources.TFTPTool_Start_Error_starting_server_on_startup_);
					}
				}
				else
				{
					try
					{
						// The cast holds because the installed-service branch registered
						// TFTPServiceProxy for ITFTPServer.
						var serviceProxy = (TFTPServiceProxy)_container.Resolve<ITFTPServer>();
						serviceProxy.ConfigurationManager = configManager;
						serviceProxy.WireWithService();
						// Interface and port are logged only when the service reports Running
						// after wiring.
						if (serviceProxy.Status == TFTPServerStatus.Running)
						{
							string info = string.Format(Properties.Resources.TFTPTool_Start_Server_is_running__Interface___0___Port___1_, serviceProxy.Interface, serviceProxy.ListenPort);
							logger.AddInformation(info);
						}
					}
					catch(InvalidOperationException ex)
					{
						System.Diagnostics.Trace.TraceError(ex.Message);

						// The exception text itself goes to the UI log, unlike the generic
						// resource text used for other failures.
						logger.AddError(ex.Message);
					}
					catch (Exception ex)
					{
						System.Diagnostics.Trace.TraceError(ex.Message);

						logger.AddError(Properties.Resources.TFTPTool_Start_Error_starting_server_on_startup_);
					}
				}

				var remoteAgent = _container.Resolve<IRemoteAgent>();
				remoteAgent.ConfigurationManager = configManager;

				return mainView;
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.TraceError(e.Message);
				// A new Logger that saves to a file records the failure, because it may occur
				// before the container's logger is registered; the exception is then rethrown to
				// the caller.
				var emergencyLogger = new Logger();
				emergencyLogger.StartSaveToFile();
				emergencyLogger.AddError(string.Format("{0} {1}", e.Message, e));
				throw;
			}
		}

		[Localizable(false)]
		public string ToolName { get; set; }

		private void RegisterMessages()
		{
			Messenger.Default.Register<ShowSettingsDialogMessage>(this, ShowSettingsDialog);

			Messenger.Default.Register<ShowIPPermissionDialogMessage>(this, ShowIPPermissionDialog);

			Messenger.Default.Register<ShowRemoteAgentIPPermissionDialogMessage>(this, ShowRemoteIPPermissionDialog);
		}

		private void ShowRemoteIPPermissionDialog(ShowRemoteAgentIPPermissionDialogMessage message)
		{
			var viewModel = _container.Resolve<RemoteAgentPermissionViewModel>();
			viewModel.Permission = message.Permission;

			var view = _container.Resolve<RemoteAgentPermissionView>();
			view.DataContext = viewModel;

			var windowService = _container.Resolve<IWindowService>();

			// Messenger delivers the message synchronously, so the sender can read Result once
			// Send returns.
			message.Result = windowService.ShowDialog(message.Caption, view);
		}

		private void ShowIPPermissionDialog(ShowIPPermissionDialogMessage message)
		{
			var viewModel = _container.Resolve<IPPermissionViewModel>();
			viewModel.Permission = message.Permission;

			var view = _container.Resolve<IPPermissionView>();
			view.DataContext = viewModel;

			var windowService = _container.Resolve<IWindowService>();

			message.Result = windowService.ShowDialog(message.Caption, view);
		}

		private void ShowSettingsDialog(ShowSettingsDialogMessage message)
		{
			var settingsViewModel = _container.Resolve<SettingsViewModel>();
			// The message's settings object and help command are handed to the view model as they
			// are.
			settingsViewModel.ServerSettings = message.Settings;
			settingsViewModel.ShowHelpCommand = message.ShowHelpCommand;

			var settingsView = _container.Resolve<SettingsView>();
			settingsView.DataContext = settingsViewModel;

			var windowService = _container.Resolve<IWindowService>();

			// Unlike the permission dialogs, the caption here is a fixed resource string, not one
			// taken from the message.
			message.Result = windowService.ShowDialog(Properties.Resources.TFTPTool_ShowSettingsDialog_Options, settingsView);
		}
	}
}
