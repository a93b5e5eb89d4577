/*
 * Hosts a view in a modal WPF window and closes it when the messenger delivers a
 * CloseWindowMessage naming that view.
 */
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using TFTPServer.UI.Messages;
using TFTPServer.UI.ViewInterfaces;

namespace TFTPServer.UI.Services
{
	public class WindowService : IWindowService
	{
		public bool? ShowDialog(string caption, IView view)
		{
			var window = new Window
			{
				Title = caption,
				Content = view,
				SizeToContent = SizeToContent.WidthAndHeight,
				WindowStartupLocation = WindowStartupLocation.CenterOwner,
				ResizeMode = ResizeMode.NoResize,
				Owner = Application.Current != null ? Application.Current.MainWindow : null
			};
			// Uses a token per call, so the unregister removes only this dialog's handler.
			var token = new object();
			Messenger.Default.Register<CloseWindowMessage>(token, message =>
			{
				if (message.ViewName == view.ViewName)
					window.DialogResult = message.DialogResult;
			});
			try
			{
				return window.ShowDialog();
			}
			finally
			{
				Messenger.Default.Unregister<CloseWindowMessage>(token);
				// Detaching the view lets it be placed in another window later.
				window.Content = null;
			}
		}
	}
}
