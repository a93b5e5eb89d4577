using System;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using TFTPServer.InfrastructureServices;
using TFTPServer.UI;
using TFTPServer.UI.Messages;

namespace PanelHost
{
    /// <summary>
    /// Does the host shell's part: starts the panel tool and shows its view in a window, which the
    /// panel shows, hides and closes through its messages.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            var application = new Application();
            DispatcherHelper.Initialize();
            var tool = new TFTPTool(IoCContainer.Instance);
            var window = new Window { Title = tool.ToolName, Content = tool.Start(), SizeToContent = SizeToContent.WidthAndHeight };

            Messenger.Default.Register<ShowWindowMessage>(window, message =>
            {
                window.Show();
                window.Activate();
            });
            Messenger.Default.Register<HideWindowMessage>(window, message => window.Hide());
            Messenger.Default.Register<WireClosingCommandMessage>(window, message => window.Closing += (sender, e) =>
            {
                e.Cancel = true;
                message.Command.Execute(null);
            });

            application.Run(window);
        }
    }
}
