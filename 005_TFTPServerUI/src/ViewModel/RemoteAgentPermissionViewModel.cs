/*
 * Drives the remote-agent permission dialog. The constructor begins an edit on the view. OK
 * commits the edit and closes with a true result, while a failed commit asks the user whether to
 * repair the entry. Cancel rolls the edit back and closes with false. Closing is requested by
 * sending CloseWindowMessage on the default Messenger, keyed by the view's name.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Input;
using TFTPServer.Foundation.BaseObjects;
using TFTPServer.Foundation.Definitions;
using TFTPServer.UI.Messages;
using TFTPServer.UI.ViewInterfaces;
using TFTPServer.UI.Services;


namespace TFTPServer.UI.ViewModel
{
	public class RemoteAgentPermissionViewModel : ObservableObject
	{
		private readonly IRemoteAgentPermissionView _view;

		private readonly IMessageBoxService _messageBoxService;

		#region Ctor

		public RemoteAgentPermissionViewModel(IRemoteAgentPermissionView view, IMessageBoxService messageBoxService)
		{
			// Starts with an empty permission; TFTPTool's dialog handler replaces it with the
			// message's permission after resolving this view model.
			Permission = new RemoteAgentIPPermission();

			_view = view;
			_messageBoxService = messageBoxService;

			// The edit begun here is closed by CommitEdit on OK or by CancelEdit on Cancel or a
			// declined repair.
			_view.BeginEdit();
		}

		#endregion

		public RemoteAgentIPPermission Permission
		{
			get;
			set;
		}

		#region Commands

		private ICommand _okCommand;

		public ICommand OkCommand
		{
			get
			{
				// The command is created once on first access, cached, and is always executable.
				return _okCommand ?? (_okCommand = new RelayCommand(OkExecute, () => true, TFTPServer.UI.Properties.Resources.RemoteAgentPermissionViewModel_OkCommand_OK));
			}
		}

		private void OkExecute()
		{
			bool commit = _view.CommitEdit();
			if (commit)
			{
				Messenger.Default.Send(new CloseWindowMessage(_view.ViewName, true));
			}
			else
			{
				// The view's error message is inserted into the question so the user sees why the
				// commit failed.
				bool doRepair = _messageBoxService.ShowYesNo(string.Format(TFTPServer.UI.Properties.Resources.RemoteAgentPermissionViewModel_OkExecute_, _view.ErrorMessage));
				// Yes keeps the window open with the entry as typed, so it can be repaired; No
				// discards the edits and closes the dialog with a false result.
				if (!doRepair)
				{
					_view.CancelEdit();
					Messenger.Default.Send(new CloseWindowMessage(_view.ViewName, false));
				}

			}
		}

		private ICommand _cancelCommand;

		public ICommand CancelCommand
		{
			get
			{
				// Created lazily like OkCommand, and always executable.
				return _cancelCommand ?? (_cancelCommand = new RelayCommand(CancelExecute, () => true, TFTPServer.UI.Properties.Resources.RemoteAgentPermissionViewModel_CancelCommand_Cancel));
			}
		}

		private void CancelExecute()
		{
			_view.CancelEdit();
			Messenger.Default.Send(new CloseWindowMessage(_view.ViewName, false));
		}

		#endregion
	}
}
