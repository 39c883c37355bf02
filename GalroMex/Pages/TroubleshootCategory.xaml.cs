/*
 * Shows a page of support categories under a translated top-category heading, with buttons that
 * navigate back, home, to settings or to troubleshooting. The constructor stores the category
 * array and sets the heading, and Page_Loaded later builds a ucTroubleshoot control from that
 * array. In bidirectional languages, the layout is mirrored.
 */
#region USING DIRECTIVES

using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using HP.ActiveSupportLibrary.Issues;

using GalroMex.Controls;

#endregion

namespace GalroMex.Pages
{
    public partial class TroubleshootCategory : Page
    {
        #region Global Declarations
       
        /// <summary>
        /// Set once by the constructor and read on each Page_Loaded to rebuild the category list.
        /// </summary>
        private SupportCategories[] SupportCategory;
        private csSettings SFSettings = new csSettings();
        #endregion

        #region Constructor

        public TroubleshootCategory(SupportCategories[] sc, SupportTopCategories st)
        {
            // Exceptions during setup are caught and ignored, and the right-to-left check below
            // still runs.
            try
            {
                SupportCategory = sc;
                InitializeComponent();
                btnCategory.Content = SFSettings.getTranslatedTopCategory(st);
            }
            catch
            {
            }
            if (SFSettings.isBidirectionalLanguage())
            {
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                // Turns the back button half a turn to match the mirrored layout.
                btnBack.LayoutTransform = new RotateTransform(180);
            }
        }
        #endregion

        #region Events

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.GoBack();
        }
        private void btnHome_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.Navigate(new DiagnoseMain());
        }
        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.Navigate(new Settings());
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            btnTrouble.Content = SFSettings.getResourceTranslation("HOME_TS_title");
            // Clearing first stops a second copy from being added when Loaded fires again, such as
            // after navigating back here.
            spCategories.Children.Clear();
            spCategories.Children.Add(new ucTroubleshoot(SupportCategory, false));
        }

        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.Navigate(new Troubleshoot());
        }
        #endregion
    }
}
