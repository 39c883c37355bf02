/*
 * Hosts a tray icon and a taskbar notifier popup for two message kinds, and keeps itself alive
 * when closed. The constructor picks the popup text and image from the message kind, shows the
 * notifier and triggers it. For any other value no notifier is created, which is why every handler
 * checks it for null. A normal close only hides the window; the exit menu handler sets a flag
 * first so that the next Close tears down the icon and the notifier.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace GalroMex.Controls.TaskbarNotify
{
    /// <summary>
    /// Interaction logic for BalloonWindow.xaml
    /// </summary>
    public partial class BalloonWindow : Window
    {
        public enum BaloonMessages { ChatMessageReceived = 1, HealthAnalysisComplete = 2 };
        /// <summary>
        /// Set only by the exit handler; while it is false, OnClosing cancels every close and hides
        /// the window instead.
        /// </summary>
        bool reallyCloseWindow = false;


        HPSFTaskbarNotifier taskbarNotifier;

        public BalloonWindow(BaloonMessages bm, string msg)
        {
            InitializeComponent();
            // Each known message kind creates its own notifier, so TaskbarNotifier returns null
            // for any other kind.
            switch (bm)
            {
                case BaloonMessages.ChatMessageReceived:
                    taskbarNotifier = new HPSFTaskbarNotifier();
                    taskbarNotifier.Show();
                    taskbarNotifier.NotifyContent.Add(new NotifyObject("New message received from Northwind Chat", "Northwind Total Care Assistant", "/Resources/Shared/PeopletalkingColor.png"));
                    taskbarNotifier.Notify();
                    break;
                case BaloonMessages.HealthAnalysisComplete:
                    taskbarNotifier = new HPSFTaskbarNotifier();
                    taskbarNotifier.Show();
                    taskbarNotifier.NotifyContent.Add(new NotifyObject("Northwind Support Framwork Tune-Up has completed. There are important action needed.", "Northwind Total Care Assistant", "/Resources/Images/Important.png"));
                    taskbarNotifier.Notify();
                    break;

                default:
                    break;
            
            }

            
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        public HPSFTaskbarNotifier TaskbarNotifier
        {
            get { return taskbarNotifier; }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs args)
        {
            if (!reallyCloseWindow)
            {
                args.Cancel = true;

                // Hiding is queued at background priority instead of being done inside the closing
                // handler, so it runs after this cancelled close has finished.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background,
                                                            (DispatcherOperationCallback)delegate(object o)
                                                            {
                                                                Hide();
                                                                return null;
                                                            },
                                                            null);
            }
            else
            {
                // Reached only after the exit handler has set the flag. The tray icon and the
                // notifier are collapsed, and the notifier is then closed.
                NotifyIcon.Visibility = Visibility.Collapsed;
                if (taskbarNotifier != null)
                {
                    taskbarNotifier.Visibility = Visibility.Collapsed;
                    taskbarNotifier.Close();
                }
            }
        }

        private void NotifyIcon_DoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only a left-button double-click replays the notification; other buttons are ignored.
            if (e.ChangedButton == MouseButton.Left)
            {
                if (taskbarNotifier != null)
                {
                    taskbarNotifier.Notify();
                }
            }
        }

        private void NotifyIconOpen_Click(object sender, RoutedEventArgs e)
        {
            if (taskbarNotifier != null)
            {
                taskbarNotifier.Notify();
            }
        }

        /// <summary>
        /// Brings back the window that OnClosing hid, since a user close never really closes it.
        /// </summary>
        private void NotifyIconConfigure_Click(object sender, RoutedEventArgs e)
        {
            this.Show();
            this.Activate();
        }

        /// <summary>
        /// The flag must be set before Close; otherwise OnClosing would cancel the close and only
        /// hide the window again.
        /// </summary>
        private void NotifyIconExit_Click(object sender, RoutedEventArgs e)
        {
            NotifyIcon.Visibility = Visibility.Hidden;
            if (taskbarNotifier != null)
            {
                taskbarNotifier.Visibility = Visibility.Hidden;
            }
            this.reallyCloseWindow = true;
            this.Close();
        }

    }
}
