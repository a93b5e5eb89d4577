/*
 * A WPF user control that serves as the remote agent permission view, passing each edit call
 * straight to bindIPAddrGroup and keeping the text of the latest validation error.
 */
using System;
using System.Windows.Controls;
using TFTPServer.UI.ViewInterfaces;

namespace TFTPServer.UI.View
{
	/// <summary>
	/// Interaction logic for RemoteAgentPermissionView.xaml
	/// </summary>
	public partial class RemoteAgentPermissionView : UserControl, IRemoteAgentPermissionView
	{

		public RemoteAgentPermissionView()
		{
			InitializeComponent();
		}

		public void BeginEdit()
		{
			this.bindIPAddrGroup.BeginEdit();
		}

		public void CancelEdit()
		{
			this.bindIPAddrGroup.CancelEdit();
		}

		public bool CommitEdit()
		{
			return this.bindIPAddrGroup.CommitEdit();
		}

		public string ErrorMessage { get; private set; }


		/// <summary>
		/// Only added errors update ErrorMessage; a removed error leaves the old text in place.
		/// </summary>
		private void UserControlError(object sender, ValidationErrorEventArgs e)
		{
			if (e.Action == ValidationErrorEventAction.Added)
			{
				this.ErrorMessage = e.Error.ErrorContent.ToString();
			}
		}

		public string ViewName
		{
			get
			{
				// Uses the runtime type, so a subclass reports its own name.
				return this.GetType().Name;
			}
		}
	}
}
