using System.Windows;
using System.Windows.Controls.Primitives;

namespace GalroMex.DialogWindows
{
    /// <summary>
    /// Interaction logic for WarrantyConsent.xaml
    /// </summary>
    public partial class WarrantyConsent : Window
    {
        private csSettings SFSettings = new csSettings();

        /// <summary>
        /// Asks whether the product data may be sent for the warranty lookup. The answer is stored
        /// as the warranty opt-in, unless the user asks to see the data first.
        /// </summary>
        /// <param name="bIsFromWSDApp">True when opened by the warranty service application; this
        /// application always passes false, and the dialog is the same either way.</param>
        public WarrantyConsent(bool bIsFromWSDApp)
        {
            InitializeComponent();
            if (SFSettings.isBidirectionalLanguage())
            {
                this.FlowDirection = FlowDirection.RightToLeft;
            }

            lblAppName.Content = (string)Application.Current.Properties["HPSF_AppName"];
            this.Title = (string)Application.Current.Properties["HPSF_AppName"];
            lblYes.Content = SFSettings.getResourceTranslation("WSD.PIISendInfo");
            lblNo.Content = SFSettings.getResourceTranslation("WSD.PIIDontSendInfo");

            this.windowControlBarThumb.DragDelta += new DragDeltaEventHandler(this.windowControlBarThumb_DragDelta);
        }

        /// <summary>
        /// True when the user chose to see the product data; the caller then shows
        /// WarrantyProdInfo, which gives the answer.
        /// </summary>
        public bool bDisplayProdInfo { get; set; }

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
        /// Closing from the header declines this time without storing an opt-in.
        /// </summary>
        private void closeWindowButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            SFSettings.setWarrantyOptin(true);
            DialogResult = true;
            Close();
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            SFSettings.setWarrantyOptin(false);
            DialogResult = false;
            Close();
        }

        private void hypProdInfo_Click(object sender, RoutedEventArgs e)
        {
            bDisplayProdInfo = true;
            DialogResult = false;
            Close();
        }
    }
}
