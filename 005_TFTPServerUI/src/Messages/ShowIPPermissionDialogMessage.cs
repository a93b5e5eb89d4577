/*
 * Requests an IP permission dialog for the given permission and caption; the receiver sets Result,
 * which stays null when no one answers.
 */
using TFTPServer.Foundation.BaseObjects;
using TFTPServer.Foundation.Definitions;
using TFTPServer.UI.ViewModel;

namespace TFTPServer.UI.Messages
{
	public class ShowIPPermissionDialogMessage
	{
		public IPPermission Permission
		{
			get;
			private set;
		}

		public string Caption
		{
			get;
			private set;
		}

		public bool? Result { get; set; }

		public ShowIPPermissionDialogMessage(IPPermission permission, string caption)
		{
			Permission = permission;
			Caption = caption;
		}
	}
}
