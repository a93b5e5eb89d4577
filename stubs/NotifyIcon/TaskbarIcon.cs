// Stand-in for the NotifyIcon assembly's TaskbarIcon (a WPF icon in the taskbar's notification
// area), with only the members the panel sets; no registry serves the real one. It hands on to
// Windows Forms' NotifyIcon: the icon shows the tooltip text, a double-click runs the double-click
// command, a right-click opens the element's ContextMenu, and the icon goes away when the
// application exits.
using System.Drawing;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace NotifyIcon
{
    public class TaskbarIcon : FrameworkElement
    {
        public static readonly DependencyProperty ToolTipTextProperty =
            DependencyProperty.Register("ToolTipText", typeof(string), typeof(TaskbarIcon),
                new PropertyMetadata((d, e) => ((TaskbarIcon)d)._icon.Text = (string)e.NewValue));

        public static readonly DependencyProperty DoubleClickCommandProperty =
            DependencyProperty.Register("DoubleClickCommand", typeof(ICommand), typeof(TaskbarIcon));

        private readonly System.Windows.Forms.NotifyIcon _icon = new System.Windows.Forms.NotifyIcon { Icon = SystemIcons.Application, Visible = true };

        public TaskbarIcon()
        {
            _icon.DoubleClick += (s, e) =>
            {
                if (DoubleClickCommand != null) DoubleClickCommand.Execute(null);
            };
            _icon.MouseUp += (s, e) =>
            {
                if (e.Button != System.Windows.Forms.MouseButtons.Right || ContextMenu == null) return;
                // A menu opened by hand takes its DataContext from its placement target.
                ContextMenu.PlacementTarget = this;
                ContextMenu.Placement = PlacementMode.MousePoint;
                ContextMenu.IsOpen = true;
            };
            Dispatcher.ShutdownStarted += (s, e) => _icon.Dispose();
        }

        public string ToolTipText
        {
            get { return (string)GetValue(ToolTipTextProperty); }
            set { SetValue(ToolTipTextProperty, value); }
        }

        public ICommand DoubleClickCommand
        {
            get { return (ICommand)GetValue(DoubleClickCommandProperty); }
            set { SetValue(DoubleClickCommandProperty, value); }
        }
    }
}
