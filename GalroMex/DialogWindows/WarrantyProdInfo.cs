/*
 * A dialog that shows the product number, serial number and country code before a warranty check,
 * and returns its choice through DialogResult. The constructor scales the main border by the
 * ScaleFactor application property and shows or hides the button row. Window_Loaded fills the
 * fields from the ActiveSupportLibrary system information. Send returns true and stores the
 * warranty opt-in only when the Always box is checked. Cancel returns false and stores false. The
 * close button returns false and leaves the stored setting as it was.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.XPath;
using System.Management;
using Configurator;
using HP.ActiveSupportLibrary;
using GalroMex.Classes;
using HP.ActiveSupportLibrary.Scheduler;
using GARRIRAConfigReader;

namespace GalroMex.DialogWindows
{
    /// <summary>
    /// Interaction logic for WarrantyProdInfo.xaml
    /// </summary>
    public partial class WarrantyProdInfo : Window
    {
        csSettings SFSettings = new csSettings();
        private bool bIsFromWSDApp;

        public WarrantyProdInfo(bool bShowButtons)
        {
            // ScaleFactor must hold a boxed double. If it is missing, the null value makes the
            // unboxing cast throw.
            double scaleF = (double)Application.Current.Properties["ScaleFactor"];
            ScaleTransform scale = new ScaleTransform(scaleF, scaleF, 0.5, 0.5);

            InitializeComponent();

            if (bShowButtons)
                spButtons.Visibility = Visibility.Visible;
            else
                spButtons.Visibility = Visibility.Hidden;

            if (SFSettings.isBidirectionalLanguage() == true)
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;

            windowControlBarThumb.DragDelta += new DragDeltaEventHandler(windowControlBarThumb_DragDelta);
            this.brdMain.LayoutTransform = scale;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            #region Handle display of warranty information when beginning WarrantyCheck in GARRIRA
            ActiveSupportLibrary api = new ActiveSupportLibrary();
            HPSystemInformation si = api.getSystemInformation();
            this.txtProdNumber.Text = si.ProductNumber;
            this.txtSerialNumber.Text = si.SerialNumber;

            // only print country code if GARRIRA is registered.
            String countryCode = GalroMex.Classes.RegistrationInfo.RegFile;
            // RegFile is used as a file path. If that file exists, the stored registration country
            // is shown in upper case; otherwise the user location setting is shown.
            if (File.Exists(countryCode))
                countryCode = SFSettings.getGARRIRACountry().ToUpper();
            else
                countryCode = SFSettings.getUserLocation();
            this.txtCountryCode.Text = countryCode;
            #endregion
        }

        private void windowControlBarThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (this.FlowDirection == System.Windows.FlowDirection.RightToLeft)
                this.Left -= e.HorizontalChange;
            else
                this.Left += e.HorizontalChange;

            this.Top += e.VerticalChange;
        }

        private void closeWindowButton_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult can only be set on a window opened with ShowDialog; otherwise WPF
            // throws InvalidOperationException.
            this.DialogResult = false;
            this.Close();
        }

        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a bool?, so this cast throws if the box is in the indeterminate state.
            // An unchecked box leaves the stored opt-in unchanged.
            if ((bool)cbAlways.IsChecked)
            {
                SFSettings.setWarrantyOptin(true);
            }

            this.DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            SFSettings.setWarrantyOptin(false);
            this.DialogResult = false;
            this.Close();
        }
    }
}
