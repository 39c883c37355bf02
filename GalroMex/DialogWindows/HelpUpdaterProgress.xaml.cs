using System;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GalroMex.Controls;
using System.Diagnostics;
using HelpPane;
using System.Timers;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace GalroMex.DialogWindows
{
    /// <summary>
    /// Interaction logic for HelpUpdaterProgress.xaml
    /// </summary>
    public partial class HelpUpdaterProgress : Window
    {
        /// <summary>
        /// Win32 imports; only SetWindowLong is called here.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int RegDisableReflectionKey(IntPtr hBase);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, UInt32 Msg, int wParam, int lParam);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool ReleaseCapture();
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);

        private const int GWL_STYLE = -16;
        /// <summary>
        /// The popup style value does not fit in an int, which is why it is declared uint, the
        /// same 32 bits as the native LONG.
        /// </summary>
        private const uint WS_POPUP = 0x80000000;

        private csSettings SFSettings = new csSettings();
        private string sHelpTopic;
        private Timer timUpdater;
        /// <summary>
        /// Help pane used to display topics
        /// </summary>
        private HxHelpPane pane = new HxHelpPaneClass();
        /// <summary>
        /// Does not appear to be read or written.
        /// </summary>
        bool bDontLoad;

        /// <summary>
        /// Shows the topic right away when possible and closes; it only stays open as a progress
        /// window when an oem topic has no local XML solution while the updater is running.
        /// </summary>
        public HelpUpdaterProgress(string sTopic)
        {
            sHelpTopic = sTopic;
            bool bFail = true;
            if(sTopic.ToLower().StartsWith("mshelp://oem"))
            {
                sTopic = sTopic.Substring(sTopic.IndexOf("id=") + 3);
                sTopic = sTopic.ToLower().Replace("hp.npc.", "");
                // Solution topics are read from XML.
                string sCompleteTopic = SFSettings.getMainAppPath() + "Solutions\\" + SFSettings.getAslLanguage() + "\\" + sTopic + ".xml";
                if (File.Exists(sCompleteTopic))
                {
                    bFail = false;
                    SolutionViewer newWindow = new SolutionViewer(sTopic);
                    var windowInteropHelper = new WindowInteropHelper(newWindow);
                    // Replaces the whole style of the solution window with the popup style before
                    // it is shown modally; the handle is created first, as it does not exist yet.
                    SetWindowLong(windowInteropHelper.EnsureHandle(), GWL_STYLE, WS_POPUP);
                    newWindow.ShowDialog();
                }
                else if (!isUpdaterRunning())
                {
                    pane.DisplayTask(sHelpTopic);
                    bFail = false;
                }
            }
            else
            {
                pane.DisplayTask(sHelpTopic);
                bFail = false;
            }
            // Close in the constructor ends the window before it is ever shown.
            if (!bFail)
            {
                Close();
                return;
            }

            bool bLaunch = true;
            // Only one updater progress window is kept: an existing one with this title is brought
            // forward instead of showing another.
            foreach (Window window in Application.Current.Windows)
            {
                if (window.Title == "HPHelpUpdater")
                {
                    window.Activate();
                    bLaunch = false;
                }
            }
            if (bLaunch)
            {
                InitializeComponent();
                //Set title of the window
                this.Title = "HPHelpUpdater";
                //Get ScaleFactor from application object
                double fScale = (double)Application.Current.Properties["ScaleFactor"];
                ScaleTransform transform = new ScaleTransform(fScale, fScale, 0.5, 0.5);
                if (SFSettings.isBidirectionalLanguage())
                {
                    this.FlowDirection = FlowDirection.RightToLeft;
                }

                //Whenever user moves the title bar, move window also.
                windowControlBarThumb.DragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler(windowControlBarThumb_DragDelta);

                brdMain.LayoutTransform = transform;
                //Name of the Application
                txtAppName.Text = (string)Application.Current.Properties["HPSF_AppName"];
                //Show window
                Show();
            }
        }
        /// <summary>
        /// Check if Reboot is required after updating Windows update.
        /// </summary>
        /// <returns></returns>
        private bool isRebootRequired()
        {
            return (new HP.ActiveSupportLibrary.ActiveSupportLibrary()).isWindowsUpdateRebootPending();
        }
        //Timer, check if updater is running.
        private void timUpdater_Elapsed(object sender, ElapsedEventArgs e)
        {
            
            // Runs on a thread pool thread, so the UI work is marshalled through the Dispatcher.
            if (!isUpdaterRunning())
            {
                // Once the updater has exited, the pending topic is displayed and the window
                // closes.
                closeWindow d = new closeWindow(close);
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, d);
                
                return;
            }
            else if (isRebootRequired())
            {
                stopTimerReboot d = new stopTimerReboot(stopTimerForReeboot);
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, d);
            }
        }
        private delegate void closeWindow();
        private delegate void stopTimerReboot();

        /// <summary>
        /// Stops polling because the topic cannot be shown until the machine restarts; the message
        /// replaces the wait animation.
        /// </summary>
        private void stopTimerForReeboot()
        {
            timUpdater.Stop();
            txtProgress.Text = SFSettings.getResourceTranslation("Maintain_TopicNARestart");
                LayoutChangeWaiter.Visibility = Visibility.Hidden;
        }
        private void close()
        {
            pane.DisplayTask(sHelpTopic);
            // Guard for a close before Window_Loaded created the timer.
            if (timUpdater != null)
                timUpdater.Stop();
            Close();
        }
        //Check if updater is running, using Process
        private bool isUpdaterRunning()
        {
            bool isRunning = false;
            Process[] pProcess = Process.GetProcessesByName("HPHelpUpdater");
            if (pProcess != null && pProcess.Length > 0)
                isRunning = true;

            pProcess = null;

            return isRunning;
        }
        /// <summary>
        /// Whenever user moves the title bar, move window also.
        /// </summary>
        private void windowControlBarThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            if (this.FlowDirection == FlowDirection.RightToLeft)
            {
                this.Left -= e.HorizontalChange;
            }
            else
            {
                this.Left += e.HorizontalChange;
            }
            this.Top += e.VerticalChange;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            timUpdater = new Timer();
            // Polls every 2.5 seconds until the updater exits or a reboot becomes pending.
            timUpdater.Interval = 2500;
            timUpdater.AutoReset = true;
            timUpdater.Elapsed += new ElapsedEventHandler(timUpdater_Elapsed);
            timUpdater.Start();
            
            // Same check as the timer makes, done at once so a pending reboot is shown without
            // waiting for the first tick.
            if (isUpdaterRunning() && isRebootRequired())
            {
                timUpdater.Stop();
                txtProgress.Text = SFSettings.getResourceTranslation("Maintain_TopicNARestart");
                LayoutChangeWaiter.Visibility = Visibility.Hidden;
            }
        }

        private void closeWindowButton_Click(object sender, RoutedEventArgs e)
        {
            if (timUpdater != null)
                timUpdater.Stop();
            Close();
        }
    }
}
