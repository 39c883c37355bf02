using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GalroMex.Pages.Learn
{
    /// <summary>
    /// Interaction logic for LearnMain.xaml
    /// </summary>
    public partial class LearnMain : Page
    {
        csSettings SFSettings = new csSettings();

        /// <summary>
        /// Start page of the Learn area; it shows the computer's specifications.
        /// </summary>
        public LearnMain()
        {
            InitializeComponent();
            if (SFSettings.isBidirectionalLanguage())
            {
                this.FlowDirection = FlowDirection.RightToLeft;
                btnBack.LayoutTransform = new RotateTransform(180);
            }
        }

        /// <summary>
        /// Opened as the first page ("/L Learn") there is nothing to go back to, so Back is hidden,
        /// and the start flag is cleared so that the next page is not taken for a first page.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (!NavigationService.CanGoBack)
            {
                spBack.Visibility = Visibility.Hidden;
            }
            Application.Current.Properties["LoadTopLevel"] = null;
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.GoBack();
        }
    }
}
