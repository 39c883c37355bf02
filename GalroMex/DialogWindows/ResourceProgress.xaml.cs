using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace GalroMex.DialogWindows
{
    /// <summary>
    /// Interaction logic for ResourceProgress.xaml
    /// </summary>
    public partial class ResourceProgress : Window
    {
        /// <summary>
        /// A configured custom resource that has no UI of its own, as the caller read it from the
        /// troubleshoot configuration.
        /// </summary>
        public class CustomRes
        {
            /// <summary>Localized title.</summary>
            public string Title;
            /// <summary>Localized description.</summary>
            public string Description;
            /// <summary>Arguments of the executable.</summary>
            public string Command;
            /// <summary>Resource name.</summary>
            public string Name;
            /// <summary>Full path of the executable.</summary>
            public string Path;
            /// <summary>"1" when the computer must restart after the resource.</summary>
            public string Reboot;
            /// <summary>"1" when the user must confirm before the resource runs.</summary>
            public string ReqConfirm;
            /// <summary>Expected run time in seconds; 0 when unknown.</summary>
            public int MaxDuration;
        }

        private csSettings SFSettings = new csSettings();
        private CustomRes resource;
        private Process procResource;
        private DispatcherTimer timProgress;
        private DateTime dtStart;

        /// <summary>
        /// Runs the resource and shows its progress until it ends.
        /// </summary>
        public ResourceProgress(CustomRes cr)
        {
            resource = cr;
            InitializeComponent();
            if (SFSettings.isBidirectionalLanguage())
            {
                this.FlowDirection = FlowDirection.RightToLeft;
            }

            lblAppName.Content = (string)Application.Current.Properties["HPSF_AppName"];
            this.Title = (string)Application.Current.Properties["HPSF_AppName"];
            txtTitle.Text = cr.Title;
            txtDescription.Text = cr.Description;

            this.windowControlBarThumb.DragDelta += new DragDeltaEventHandler(this.windowControlBarThumb_DragDelta);
        }

        private void windowControlBarThumb_DragDelta(object sender, DragDeltaEventArgs e)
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

        /// <summary>
        /// A resource that needs no confirmation starts at once.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (resource.ReqConfirm != "1")
            {
                startResource();
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            if (timProgress != null)
            {
                timProgress.Stop();
            }
        }

        private void closeWindowButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnRun_Click(object sender, RoutedEventArgs e)
        {
            startResource();
        }

        private void startResource()
        {
            spConfirm.Visibility = Visibility.Collapsed;
            pbProgress.Visibility = Visibility.Visible;
            try
            {
                procResource = Process.Start(new ProcessStartInfo(resource.Path, resource.Command));
                dtStart = DateTime.Now;
                if (resource.MaxDuration > 0)
                {
                    pbProgress.Maximum = resource.MaxDuration;
                }
                else
                {
                    pbProgress.IsIndeterminate = true;
                }

                timProgress = new DispatcherTimer();
                timProgress.Interval = TimeSpan.FromSeconds(1);
                timProgress.Tick += new EventHandler(timProgress_Tick);
                timProgress.Start();
            }
            catch
            {
                showResult(false);
            }
        }

        /// <summary>
        /// Moves the bar with the elapsed time (it stays full past the expected time) and ends
        /// when the process exits; exit code 0 is a pass.
        /// </summary>
        private void timProgress_Tick(object sender, EventArgs e)
        {
            if (procResource.HasExited)
            {
                timProgress.Stop();
                showResult(procResource.ExitCode == 0);
            }
            else if (!pbProgress.IsIndeterminate)
            {
                pbProgress.Value = Math.Min((DateTime.Now - dtStart).TotalSeconds, pbProgress.Maximum);
            }
        }

        private void showResult(bool bPassed)
        {
            pbProgress.IsIndeterminate = false;
            pbProgress.Value = pbProgress.Maximum;
            if (bPassed)
            {
                txtStatus.Text = SFSettings.getResourceTranslation("TS_Status") + ": " + SFSettings.getResourceTranslation("COMMON_Pass");
            }
            else
            {
                txtStatus.Text = SFSettings.getResourceTranslation("TS_Status") + ": " + SFSettings.getResourceTranslation("COMMON_Fail");
            }
            spConfirm.Visibility = Visibility.Collapsed;
            spOk.Visibility = Visibility.Visible;

            if (bPassed && resource.Reboot == "1")
            {
                RestartPrompt rp = new RestartPrompt();
                rp.Show();
            }
        }
    }
}
