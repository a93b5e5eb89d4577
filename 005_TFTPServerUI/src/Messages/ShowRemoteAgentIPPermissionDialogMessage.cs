/*
 * Requests a remote-agent IP permission dialog for the given permission and caption; the sender
 * reads Result after sending and treats null or false as no change.
 */
using TFTPServer.Foundation.BaseObjects;
using TFTPServer.Foundation.Definitions;
using TFTPServer.UI.ViewModel;

namespace TFTPServer.UI.Messages
{
	public class ShowRemoteAgentIPPermissionDialogMessage
	{
		public RemoteAgentIPPermission Permission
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

		public ShowRemoteAgentIPPermissionDialogMessage(RemoteAgentIPPermission permission, string caption)
		{
			Permission = permission;
			Caption = caption;
		}
	}
}
