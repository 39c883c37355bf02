/*
 * Shows the tune-up page. Its title widths follow the main window's width, its buttons navigate to
 * related pages, and on load it fills in translated button labels and the scheduled task's next
 * and last run dates. The tune-up button requires mains power; it then opens the TuneUp dialog and
 * navigates according to the static ResultAction value read after the dialog closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Media;
using System.Windows.Media.Effects;
using GalroMex.DialogWindows;
using System.Windows.Media.Animation;

namespace GalroMex.Pages
{
    /// <summary>
    /// Interaction logic for MaintainTuneup.xaml
    /// </summary>
    public partial class MaintainTuneup : Page
    {
        csSettings SFSettings = new csSettings();
        /// <summary>
        /// This is read after the TuneUp dialog returns true: 1 opens the progress page, 2 opens
        /// the tune-up settings tab, and any other value stays on this page.
        /// </summary>
        internal static int ResultAction;

        /// <summary>
        /// The two fixed rows of the tune-up progress page.
        /// </summary>
        public enum Step
        {
            SystemAnalysis,
            ReportResults
        }

        public MaintainTuneup()
        {
            InitializeComponent();

            if (SFSettings.isBidirectionalLanguage())
            {
                this.FlowDirection = FlowDirection.RightToLeft;
                // Rotating the back button by 180 degrees mirrors it for right-to-left languages.
                btnBack.LayoutTransform = new RotateTransform(180.0);
            }

            double frameWidth = Application.Current.MainWindow.ActualWidth;

            // Under 1025 the text takes 88% of the window width, so 1000 gives 880. From 1025 up,
            // 310 times the scale factor is subtracted, so 1280 at scale 1.0 gives 970.
            // ScaleFactor must already hold a double, or the unboxing cast throws.
            if (frameWidth < 1025.0)
            {
                frameWidth = frameWidth * 0.88;
            }
            else
            {
                double dblScaleFactor = (double)Application.Current.Properties["ScaleFactor"];
                frameWidth = frameWidth - (310.0 * dblScaleFactor);
            }

            // The handler is removed when the page unloads and added again when it loads.
            Application.Current.MainWindow.SizeChanged += MainWindow_SizeChanged;
            this.Unloaded += new RoutedEventHandler(MaintainTuneup_Unloaded);
            txtTitle.Width = frameWidth;
            txtHeading.Width = frameWidth;
        }

        private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // This applies the constructor's width rule to the new window width on every resize.
            double frameWidth = e.NewSize.Width;
            if (frameWidth < 1025.0)
            {
                frameWidth = frameWidth * 0.88;
            }
            else
            {
                double dblScaleFactor = (double)Application.Current.Properties["ScaleFactor"];
                frameWidth = frameWidth - (310.0 * dblScaleFactor);
            }
            txtTitle.Width = frameWidth;
            txtHeading.Width = frameWidth;
        }

        void MaintainTuneup_Unloaded(object sender, RoutedEventArgs e)
        {
            Application.Current.MainWindow.SizeChanged -= MainWindow_SizeChanged;
        }
        
        private void btnActions_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.Navigate(new MaintainActions());
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.GoBack();
        }

        private void btnDoTuneUp_Click(object sender, RoutedEventArgs e)
        {
            // Only Online counts as mains power; Offline and Unknown both show the power message
            // and stop.
            if (System.Windows.Forms.SystemInformation.PowerStatus.PowerLineStatus != System.Windows.Forms.PowerLineStatus.Online)
            {
                GenMessage gm = new GenMessage(GenMessage.GenericMessage.PowerRequiredTuneUp);
                gm.ShowDialog();
                return;
            }

            TuneUp tu = new TuneUp();
            tu.ShowDialog();
            if (tu.DialogResult == true)
            {
                switch (MaintainTuneup.ResultAction)
                {
                    case 1:
                        this.NavigationService.Navigate(new MaintainTuneUpProgress());
                        break;
                    case 2:
                        this.NavigationService.Navigate(new Settings(Settings.SettingsTabSection.TuneUp));
                        break;
                }
            }
        }

        private void btnHistory_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.Navigate(new MaintainHistory());
        }

        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.Navigate(new Settings(Settings.SettingsTabSection.TuneUp));
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding keeps exactly one subscription, because the constructor has
            // already added one before the first load.
            Application.Current.MainWindow.SizeChanged -= MainWindow_SizeChanged;
            Application.Current.MainWindow.SizeChanged += MainWindow_SizeChanged;
            btnActions.Content = SFSettings.getResourceTranslation("MAINTAIN_Actions");
            btnHistory.Content = SFSettings.getResourceTranslation("MAINTAIN_History");
            btnTuneUp.Content = SFSettings.getResourceTranslation("MAINTAIN_Tuneup");
            btnTuneUp.IsChecked = true;

            HP.ActiveSupportLibrary.Scheduler.Scheduler scheduler = new HP.ActiveSupportLibrary.Scheduler.Scheduler();

            //Next Analysis
            DateTime nextAnalysis = scheduler.getNextRunDate("PC Tuneup");
            // The next date is shown only when it is earlier than six years from now; otherwise
            // the text keeps whatever the markup set.
            if (nextAnalysis < DateTime.Now.AddYears(6))
            {
                txtNextAnalysis.Text = SFSettings.getLocalizedDate(nextAnalysis);
            }

            //Last PC Tuneup
            DateTime lastTuneup = scheduler.getLastRunDate("PC Tuneup");
            // The last date is shown only when it falls between 20 years ago and six years ahead.
            if (lastTuneup < DateTime.Now.AddYears(6) && lastTuneup > DateTime.Now.AddYears(-20))
            {
                txtLastAnalysis.Text = SFSettings.getLocalizedDate(lastTuneup);
            }
        }
    }
}
