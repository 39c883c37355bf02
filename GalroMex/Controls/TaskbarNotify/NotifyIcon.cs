using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace GalroMex.Controls.TaskbarNotify
{
    /// <summary>
    /// Icon of the assistant in the notification area.
    /// </summary>
    public class NotifyIcon : FrameworkElement
    {
        private System.Windows.Forms.NotifyIcon trayIcon;

        /// <summary>
        /// A double click on the tray icon.
        /// </summary>
        public event MouseButtonEventHandler MouseDoubleClick;

        /// <summary>
        /// Puts the program's icon in the notification area; it stays there while the element is
        /// visible and goes when the application shuts down.
        /// </summary>
        public NotifyIcon()
        {
            trayIcon = new System.Windows.Forms.NotifyIcon();
            trayIcon.Icon = System.Drawing.Icon.ExtractAssociatedIcon(Assembly.GetEntryAssembly().Location);
            trayIcon.MouseDoubleClick += trayIcon_MouseDoubleClick;
            trayIcon.MouseUp += trayIcon_MouseUp;
            trayIcon.Visible = true;
            Dispatcher.ShutdownStarted += delegate { trayIcon.Dispose(); };
        }

        /// <summary>
        /// Shows or hides the tray icon with the element.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == VisibilityProperty)
            {
                trayIcon.Visible = (Visibility == Visibility.Visible);
            }
        }

        private void trayIcon_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (MouseDoubleClick != null)
            {
                MouseDoubleClick(this, new MouseButtonEventArgs(Mouse.PrimaryDevice, Environment.TickCount, toMouseButton(e.Button)));
            }
        }

        /// <summary>
        /// A right click opens the element's context menu at the mouse.
        /// </summary>
        private void trayIcon_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right && ContextMenu != null)
            {
                ContextMenu.Placement = PlacementMode.MousePoint;
                ContextMenu.IsOpen = true;
            }
        }

        private static MouseButton toMouseButton(System.Windows.Forms.MouseButtons button)
        {
            switch (button)
            {
                case System.Windows.Forms.MouseButtons.Right:
                    return MouseButton.Right;
                case System.Windows.Forms.MouseButtons.Middle:
                    return MouseButton.Middle;
                case System.Windows.Forms.MouseButtons.XButton1:
                    return MouseButton.XButton1;
                case System.Windows.Forms.MouseButtons.XButton2:
                    return MouseButton.XButton2;
                default:
                    return MouseButton.Left;
            }
        }
    }
}
