/*
 * Backs a dialog that edits one IP permission: the constructor opens an edit on the view, and the
 * OK and Cancel commands end it. Each then sends a CloseWindowMessage with the view's name and
 * whether the edit was kept. A failed commit shows the view's error text in a Yes/No box, and only
 * a No answer cancels and closes.
 */
using GalaSoft.MvvmLight.Messaging;
using TFTPServer.Foundation.BaseObjects;
using TFTPServer.Foundation.Definitions;
using TFTPServer.UI.Messages;
using TFTPServer.UI.Services;
using System.Windows.Input;
using TFTPServer.UI.Properties;
using TFTPServer.UI.ViewInterfaces;

namespace TFTPServer.UI.ViewModel
{
	public class IPPermissionViewModel :  ObservableObject
	{
		private readonly IIPPermissionView _view;
		private readonly IMessageBoxService _messageBoxService;
        private ICommand _okCommand;
        private ICommand _cancelCommand; 

		public IPPermissionViewModel(IIPPermissionView view, IMessageBoxService messageBoxService)
		{
			// Starts as a new permission; the property is publicly settable, so the edited
			// instance can be replaced after construction.
			Permission = new IPPermission();
			_view = view;
			_messageBoxService = messageBoxService;
			// Opened before any command can run, so OkExecute and CancelExecute always have an
			// edit to commit or cancel.
			_view.BeginEdit();		
		}

		public IPPermission Permission
		{
			get;
			set;
		}

        public ICommand OkCommand
        {
            get
            {
                return _okCommand ??
                      (_okCommand = new RelayCommand(OkExecute,
                       () => true, Resources.IPPermissionViewModel_OkCommand_OK));
            }
        }

		/// <summary>
		/// On a failed commit the user chooses Yes to stay and repair the entry, or No to discard
		/// the changes and close without saving.
		/// </summary>
		private void OkExecute()
		{
			var commit = _view.CommitEdit();
			if (commit)
			{
				// True reports the committed edit as accepted to whoever handles the close
				// message.
				Messenger.Default.Send(new CloseWindowMessage(_view.ViewName, true));
			}
			else
			{
				var dialog = _messageBoxService.ShowYesNo(string.Format(Resources.IPPermissionViewModel_OkExecute_, _view.ErrorMessage));
                if (!dialog)
                {
                    _view.CancelEdit();
                    Messenger.Default.Send(new CloseWindowMessage(_view.ViewName, false));
                }
			}
		}

        public ICommand CancelCommand
        {
            get
            {
                return _cancelCommand ??
                      (_cancelCommand = new RelayCommand(CancelExecute,
                       () => true, Resources.IPPermissionViewModel_CancelCommand_Cancel));
            }
        }

		private void CancelExecute()
		{
			_view.CancelEdit();
			Messenger.Default.Send(new CloseWindowMessage(_view.ViewName, false));
		}
	}
}
