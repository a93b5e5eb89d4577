/*
 * Requests the settings dialog for the given settings together with a help command; Result starts
 * as null and is left for the receiver to set.
 */
using System.Windows.Input;
using TFTPServer.Foundation.BaseObjects;
using TFTPServer.Foundation.Definitions;
using TFTPServer.UI.ViewModel;

namespace TFTPServer.UI.Messages
{
	public class ShowSettingsDialogMessage
	{
		public ShowSettingsDialogMessage(ITFTPServerSettings settings, ICommand showHelpCommand)
		{
			Settings = settings;
			ShowHelpCommand = showHelpCommand;
		}

		public bool? Result { get; set; }

		public ITFTPServerSettings Settings { get; private set; }

		public ICommand ShowHelpCommand { get; private set; }
	}
}
