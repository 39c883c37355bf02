using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;
using GalroMex.Controls;
using Configurator;
using GARRIRAConfigReader;

namespace GalroMex.DialogWindows
{
    /// <summary>
    /// Interaction logic for WarrantyInfo.xaml
    /// </summary>
    public partial class WarrantyInfo : Window
    {
        /// <summary>
        /// Settings object used for the consent check, language direction, translations and the
        /// warranty start date.
        /// </summary>
        private csSettings SFSettings = new csSettings();
        private BackgroundWorker bgWork;
        private ContactHelper ch;
        private ArrayList arrW;

        /// <summary>
        /// New window for warranty information
        /// </summary>
        public WarrantyInfo(bool bIsRemoteAssist)
        {
            bool bConsentSuccess = false;
            if (!SFSettings.isWarrantyOptinSet())
            {
                WarrantyConsent frmcons = new WarrantyConsent(false);
                frmcons.ShowDialog();
                // The consent dialog either answers directly or hands off to the product info
                // dialog, and only the DialogResult of whichever dialog the user ended on counts.
                if (!frmcons.bDisplayProdInfo)
                {
                    // The cast throws if DialogResult is null, which happens when the dialog
                    // closes without setting it.
                    if ((bool)frmcons.DialogResult) // Accepted
                        bConsentSuccess = true;
                }
                else // Now user should be looking at Product Info data.
                {
                    WarrantyProdInfo frmProd = new WarrantyProdInfo(true);
                    frmProd.ShowDialog();
                    if ((bool)frmProd.DialogResult) // Accepted
                        bConsentSuccess = true;
                }
            }
            else
                bConsentSuccess = true;

            // Remote assist overrides any consent already stored or just given.
            if (bIsRemoteAssist) // No warranty in remote assist.
                bConsentSuccess = false;

            if (bConsentSuccess)
            {
                // The cast assumes the application stored ScaleFactor as a double before this
                // window is built; a missing key or another type throws.
                double fScale = (double)Application.Current.Properties["ScaleFactor"];
                ScaleTransform transform = new ScaleTransform(fScale, fScale, 0.5, 0.5);

                InitializeComponent();
                if (SFSettings.isBidirectionalLanguage())
                {
                    this.FlowDirection = FlowDirection.RightToLeft;
                }
                
                windowControlBarThumb.DragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler(windowControlBarThumb_DragDelta);

                brdMain.LayoutTransform = transform;
                // Set in both branches so callers always read a defined result.
                bConsentIsGiven = true;
            }
            else
                bConsentIsGiven = false;
        }

        internal bool bConsentIsGiven { get; set; }

        /// <summary>
        /// Whenever user moves the title bar, move window also.
        /// </summary>
        private void windowControlBarThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // With right-to-left flow the horizontal drag change comes in mirrored, so it is
            // subtracted to keep the window under the pointer.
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
        
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void closeWindowButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //backgroundworker to load warranty data
            bgWork = new BackgroundWorker();
            bgWork.DoWork += new DoWorkEventHandler(bgWork_DoWork);
            bgWork.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgWork_RunWorkerCompleted);
            bgWork.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on the UI thread once DoWork ends, even when DoWork swallowed an exception, in
        /// which case arrW is still null and the window shows only the start date, as it does
        /// when there are no warranties.
        /// </summary>
        private void bgWork_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            string sWarrantyStart = SFSettings.getWarrantyStartDate();
            txtMessage.Text = SFSettings.getResourceTranslation("TS_WarrantyStart") + " " + sWarrantyStart;
            // The list is fetched again here rather than reusing the one DoWork stored in arrW,
            // unless DoWork failed to fetch it.
            arrW = arrW == null ? new ArrayList() : ch.getWarrantyBoxServices();
            bool bWarrantyFilled = false;
            for (int i = 0; i < arrW.Count; i++)
            {
                WarrantyProperties wp = (WarrantyProperties)arrW[i];
                StackPanel sp = new StackPanel();
                sp.Orientation = Orientation.Horizontal;
                TextBlock txtIssue = new TextBlock();
                txtIssue.SetResourceReference(TextBlock.StyleProperty, "bodyText");
                txtIssue.Text = wp.TitleWar;
                // Fixed widths of 250 and 150 keep the title and expiration columns lined up
                // across rows.
                txtIssue.Width = 250;
                sp.Children.Add(txtIssue);
                TextBlock txtValue = new TextBlock();
                txtValue.SetResourceReference(TextBlock.StyleProperty, "bodyText");
                txtValue.Text = wp.Expiration;
                txtValue.Width = 150;
                sp.Children.Add(txtValue);
                spWarranty.Children.Add(sp);
                bWarrantyFilled = true;
            }

            // The warranty box stays collapsed when the list is empty, so only the start date
            // message shows.
            if (bWarrantyFilled)
            {
                brdWarranty.Visibility = Visibility.Visible;
            }
            LayoutChangeWaiter.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Runs on a worker thread, so it touches no controls; a failure leaves arrW null.
        /// </summary>
        void bgWork_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                ch = new ContactHelper();
                arrW = ch.getWarrantyBoxServices();
            }
            catch
            {
            }
        }
    }
}
