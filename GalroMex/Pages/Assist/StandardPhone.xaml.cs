using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Configurator;

namespace GalroMex.Pages.Assist
{
    /// <summary>
    /// Interaction logic for StandardPhone.xaml
    /// </summary>
    public partial class StandardPhone : Page
    {
        csSettings SFSettings = new csSettings();

        /// <summary>
        /// Phone support page for the service stored in "RAServiceProperties" by the Contact page.
        /// </summary>
        public StandardPhone()
        {
            InitializeComponent();
            if (SFSettings.isBidirectionalLanguage())
            {
                this.FlowDirection = FlowDirection.RightToLeft;
                btnBack.LayoutTransform = new RotateTransform(180);
            }
        }

        /// <summary>
        /// Shows the service name and description, its opening hours and its phone numbers.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            txtTitle.Text = SFSettings.getResourceTranslation("GA_Phone_Call");
            ServiceProperties spp = (ServiceProperties)Application.Current.Properties["RAServiceProperties"];
            if (spp != null)
            {
                txtDescription.Text = spp.DisplayName + "\n" + spp.Description;
                txtHours.Text = spp.Day + " " + spp.Time;
                String sPhone = "";
                foreach (String s in spp.Phones)
                {
                    sPhone = sPhone + s + " ";
                }
                txtPhone.Text = sPhone;
            }
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.GoBack();
        }
    }
}
