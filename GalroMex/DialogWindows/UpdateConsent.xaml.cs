using System.Windows;
using System.Windows.Controls.Primitives;
using HP.ActiveSupportLibrary;

namespace GalroMex.DialogWindows
{
    /// <summary>
    /// Interaction logic for UpdateConsent.xaml
    /// </summary>
    public partial class UpdateConsent : Window
    {
        private csSettings SFSettings = new csSettings();

        /// <summary>
        /// Asks how updates are installed, with the same choices as the Settings page.
        /// </summary>
        public UpdateConsent()
        {
            InitializeComponent();
            if (SFSettings.isBidirectionalLanguage())
            {
                this.FlowDirection = FlowDirection.RightToLeft;
            }

            lblAppName.Content = (string)Application.Current.Properties["HPSF_AppName"];
            this.Title = (string)Application.Current.Properties["HPSF_AppName"];
            rbAuto.Content = SFSettings.getResourceTranslation("SET_ANAL_SelHow1");
            rbChoose.Content = SFSettings.getResourceTranslation("SET_ANAL_SelHow2");
            rbNever.Content = SFSettings.getResourceTranslation("SET_ANAL_SelHow3");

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
        /// Closing from the header stores nothing, so the question comes again on the next run.
        /// </summary>
        private void closeWindowButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Stores the auto-install code: 2 Auto, 3 Auto and recommended, 1 Choose, 0 Never, as
        /// the Settings page saves it.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            string sAutoInstall = "";
            if (rbAuto.IsChecked == true)
            {
                sAutoInstall = "2";
                if (cbRecommended.IsChecked == true)
                {
                    sAutoInstall = "3";
                }
            }
            else if (rbChoose.IsChecked == true)
            {
                sAutoInstall = "1";
            }
            else if (rbNever.IsChecked == true)
            {
                sAutoInstall = "0";
            }

            ActiveSupportLibrary api = new ActiveSupportLibrary();
            api.setSFAutoInstall(sAutoInstall);
            DialogResult = true;
            Close();
        }
    }
}
