using System.Windows;
using System.Windows.Controls.Primitives;
using HP.ActiveSupportLibrary;

namespace GalroMex.DialogWindows
{
    /// <summary>
    /// Interaction logic for CustomerExperience.xaml
    /// </summary>
    public partial class CustomerExperience : Window
    {
        private csSettings SFSettings = new csSettings();

        /// <summary>
        /// Asks whether usage data may be sent; the answer is stored as the send-data setting
        /// that the Settings page shows.
        /// </summary>
        public CustomerExperience()
        {
            InitializeComponent();
            if (SFSettings.isBidirectionalLanguage())
            {
                this.FlowDirection = FlowDirection.RightToLeft;
            }

            lblAppName.Content = (string)Application.Current.Properties["HPSF_AppName"];
            this.Title = (string)Application.Current.Properties["HPSF_AppName"];
            lblYes.Content = SFSettings.getResourceTranslation("COMMON_Yes");
            lblNo.Content = SFSettings.getResourceTranslation("COMMON_No");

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
        /// Closing from the header stores no choice, so the question is asked again next time.
        /// </summary>
        private void closeWindowButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            ActiveSupportLibrary api = new ActiveSupportLibrary();
            api.setHCSendData(true);
            DialogResult = true;
            Close();
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            ActiveSupportLibrary api = new ActiveSupportLibrary();
            api.setHCSendData(false);
            DialogResult = false;
            Close();
        }
    }
}
