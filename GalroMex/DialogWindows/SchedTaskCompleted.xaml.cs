using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using HP.ActiveSupportLibrary;

namespace GalroMex.DialogWindows
{
    /// <summary>
    /// Interaction logic for SchedTaskCompleted.xaml
    /// </summary>
    public partial class SchedTaskCompleted : Window
    {
        private csSettings SFSettings = new csSettings();
        private BackgroundWorker bgWorker;
        private string strGuid = "";

        /// <summary>
        /// Notice, at the bottom-right of the screen, that a scheduled analysis, a tune-up or a
        /// repair has finished. After "/L PostRepair" with an issue id, the issue is checked again.
        /// </summary>
        public SchedTaskCompleted()
        {
            InitializeComponent();
            if (SFSettings.isBidirectionalLanguage())
            {
                this.FlowDirection = FlowDirection.RightToLeft;
            }

            lblAppName.Content = (string)Application.Current.Properties["HPSF_AppName"];
            this.Title = (string)Application.Current.Properties["HPSF_AppName"];

            string sTask = (string)Application.Current.Properties["LoadTopLevel"];
            if (sTask == "PostTuneUp" || sTask == "PostRepair")
            {
                // The restart task has relaunched the assistant; without the main window no App_Exit removes it.
                new ActiveSupportLibrary().deleteTask("HP Assistant Restart");
                txtTitle.Text = SFSettings.getResourceTranslation("MESS_TUNE_End");
            }
            else
            {
                txtTitle.Text = SFSettings.getResourceTranslation("MESS_ANAL_End");
            }

            if (Application.Current.Properties["RestartedIssue"] != null)
            {
                strGuid = (string)Application.Current.Properties["RestartedIssue"];
            }

            this.Left = SystemParameters.WorkArea.Width - this.Width - 5;
            this.Top = SystemParameters.WorkArea.Height - this.Height - 5;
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
        /// A scheduled run keeps the main window hidden, so closing the notice ends the application.
        /// </summary>
        private void closeWindowButton_Click(object sender, RoutedEventArgs e)
        {
            BelneVel main = Application.Current.MainWindow as BelneVel;
            if (main != null && main.Visibility != Visibility.Visible)
            {
                Application.Current.Shutdown();
            }
            else
            {
                this.Close();
            }
        }

        /// <summary>
        /// Shows the results: in the hidden main window when there is one, otherwise in a new
        /// instance of the application opened on the maintenance page.
        /// </summary>
        private void btnView_Click(object sender, RoutedEventArgs e)
        {
            BelneVel main = Application.Current.MainWindow as BelneVel;
            if (main != null)
            {
                main.ShowInTaskbar = true;
                main.Visibility = Visibility.Visible;
                main.cfMainFrame.Navigate(new Pages.MaintainActions());
            }
            else
            {
                try
                {
                    System.Diagnostics.Process.Start(SFSettings.getMainAppPath() + "HPSF.exe", "/L Maintain");
                }
                catch { }
            }
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!String.IsNullOrEmpty(strGuid))
            {
                txtMessage.Text = SFSettings.getResourceTranslation("TS_Status") + ": " + SFSettings.getResourceTranslation("COMMON_Loading");
                bgWorker = new BackgroundWorker();
                bgWorker.DoWork += new DoWorkEventHandler(bgWorker_DoWork);
                bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgWorker_RunWorkerCompleted);
                bgWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Scans the repaired issue again; the result is true when it is no longer detected.
        /// </summary>
        private void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            ActiveSupportLibrary api = new ActiveSupportLibrary();
            api.runHealthCheckSingleScan(strGuid);
            e.Result = !SFSettings.isIssueDetected(strGuid);
        }

        private void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error == null && (bool)e.Result)
            {
                txtMessage.Text = SFSettings.getResourceTranslation("TS_Status") + ": " + SFSettings.getResourceTranslation("COMMON_Pass");
            }
            else
            {
                txtMessage.Text = SFSettings.getResourceTranslation("TS_Status") + ": " + SFSettings.getResourceTranslation("COMMON_Fail");
            }
        }
    }
}
