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
        // The messenger holds its recipients weakly: the host keeps the tool for the life of the
        // program, and registers its own handlers with keepTargetAlive.
        private static TFTPTool _tool;

        [STAThread]
        public static void Main()
        {
            var application = new Application();
            DispatcherHelper.Initialize();
            _tool = new TFTPTool(IoCContainer.Instance);
            var window = new Window { Title = _tool.ToolName, Content = _tool.Start(), SizeToContent = SizeToContent.WidthAndHeight };

            Messenger.Default.Register<ShowWindowMessage>(window, message =>
            {
                window.Show();
                window.Activate();
            }, true);
            Messenger.Default.Register<HideWindowMessage>(window, message => window.Hide(), true);
            Messenger.Default.Register<WireClosingCommandMessage>(window, message => window.Closing += (sender, e) =>
            {
                e.Cancel = true;
                message.Command.Execute(null);
            }, true);

            application.Run(window);
        }
    }
}
