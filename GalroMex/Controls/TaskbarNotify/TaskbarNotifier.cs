using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace GalroMex.Controls.TaskbarNotify
{
    /// <summary>
    /// Pop-up window that slides in above the taskbar.
    /// </summary>
    public class TaskbarNotifier : Window
    {
        /// <summary>
        /// Time the pop-up takes to slide in.
        /// </summary>
        private static readonly TimeSpan SlideTime = TimeSpan.FromMilliseconds(500);

        /// <summary>
        /// A borderless topmost window sized to its content, placed below the work area until
        /// Notify slides it in.
        /// </summary>
        public TaskbarNotifier()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            Topmost = true;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.Manual;
            Left = SystemParameters.WorkArea.Right;
            Top = SystemParameters.WorkArea.Bottom;
        }

        /// <summary>
        /// Shows the pop-up and slides it up from the bottom edge of the work area to its
        /// bottom-right corner.
        /// </summary>
        public void Notify()
        {
            Rect workArea = SystemParameters.WorkArea;
            Visibility = Visibility.Visible;
            UpdateLayout();
            Left = workArea.Right - ActualWidth;
            BeginAnimation(TopProperty, new DoubleAnimation(workArea.Bottom, workArea.Bottom - ActualHeight, SlideTime));
        }

        /// <summary>
        /// Hides the pop-up at once and puts it back below the work area.
        /// </summary>
        public void ForceHidden()
        {
            BeginAnimation(TopProperty, null);
            Top = SystemParameters.WorkArea.Bottom;
            Visibility = Visibility.Hidden;
        }
    }
}
