/*
 * Builds a page for a set of support categories by placing one ucTroubleshoot control, made from
 * the array passed to the constructor, into the page's panel when the page loads. The page mirrors
 * itself for right-to-left languages, and Back returns to the previous page.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using HP.ActiveSupportLibrary.Issues;
using GalroMex.Controls;

namespace GalroMex.Pages.Assist
{
    /// <summary>
    /// Interaction logic for Troubleshoot.xaml
    /// </summary>
    public partial class Troubleshoot : Page
    {
        /// <summary>
        /// Held from the constructor until Page_Loaded builds the control from it.
        /// </summary>
        private SupportCategories[] SupportCategory;
        private csSettings SFSettings = new csSettings();

        /// <summary>
        /// Shows the given categories in the remote-assistance layout of ucTroubleshoot.
        /// </summary>
        public Troubleshoot(SupportCategories[] sc)
        {
            SupportCategory = sc;
            InitializeComponent();
            if (SFSettings.isBidirectionalLanguage())
            {
                this.FlowDirection = FlowDirection.RightToLeft;
                // Turns the Back button to match the mirrored layout.
                btnBack.LayoutTransform = new RotateTransform(180);
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again, so clearing first keeps a second control from being added.
            spCategories.Children.Clear();
            spCategories.Children.Add(new ucTroubleshoot(SupportCategory, true));
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.GoBack();
        }
    }
}
