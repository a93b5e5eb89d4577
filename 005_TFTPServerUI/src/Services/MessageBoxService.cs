/*
 * Shows WPF message boxes titled "TFTP Server" and turns each answer into a bool.
 */
using System.Windows;

namespace TFTPServer.UI.Services
{
	public class MessageBoxService : IMessageBoxService
	{
		private const string Caption = "TFTP Server";

		public bool ShowInformationOk(string text)
		{
			return MessageBox.Show(text, Caption, MessageBoxButton.OK, MessageBoxImage.Information) == MessageBoxResult.OK;
		}

		public bool ShowOkCancel(string text)
		{
			return MessageBox.Show(text, Caption, MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK;
		}

		public bool ShowYesNo(string text)
		{
			return MessageBox.Show(text, Caption, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
		}

		public bool ShowSoftStop(string caption, out bool terminateNow)
		{
			// A null caption falls back to the shared title.
			var result = MessageBox.Show("Transfers are running. Yes ends them now; No stops the server when they have finished.",
			                             caption ?? Caption, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
			// Yes gives true with terminateNow true, No gives true with terminateNow false, and
			// Cancel or closing the box gives false with terminateNow false.
			terminateNow = result == MessageBoxResult.Yes;
			return result != MessageBoxResult.Cancel;
		}
	}
}
