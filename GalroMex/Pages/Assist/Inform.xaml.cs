/*
 * Collects the user's name, phone and email before a remote assistance request and keeps them in a
 * RegistrationInfo object shared under "RegistrationInfo" in the application properties.
 * Page_Loaded fills the boxes from that object or creates it, picks a country, and sets
 * "SaveRegistrationInfo" to true. Next validates the fields, saves them, clears the flag and moves
 * to RAProgress, passing along the support categories, the remote-assist flag and the contact
 * property from the constructor. Cancel saves the fields without checking them and goes to
 * Analize. Each field label is styled as required when validation fails, and the TextChanged
 * handlers restore the normal style once text is typed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using System.Diagnostics;
using System.Collections.Generic;
using HP.ActiveSupportLibrary.Issues;
using GalroMex.Classes;

namespace GalroMex.Pages.Assist
{
    /// <summary>
    /// Interaction logic for Inform.xaml
    /// </summary>
    public partial class Inform : System.Windows.Controls.Page
    {
        /// <summary>
        /// Set in Page_Loaded, either to the shared object or to a new one. The save handlers and
        /// BindCountries assume it is not null.
        /// </summary>
        GalroMex.Classes.RegistrationInfo regInfo = null;
        /// <summary>
        /// Lowercase two-letter code chosen by BindCountries; it stays empty when no supported
        /// country matches.
        /// </summary>
        private string countryIso = "";
        private string countryName = "";
        private SupportCategories[] supptCategory;
        private bool bIsRemoteAssist;
        private Configurator.ServiceProperties ContactProperty;

        csSettings SFSettings = new csSettings();


        /// <summary>
        /// This constructor leaves the support categories and contact property null and does not
        /// hook Unloaded, so it suits only display, not a later goNext.
        /// </summary>
        public Inform()
        {
            this.InitializeComponent();
            if (SFSettings.isBidirectionalLanguage())
            {
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                // In a right-to-left layout the back and next buttons are turned 180 degrees so
                // their direction matches the reversed flow.
                btnBack.LayoutTransform = new System.Windows.Media.RotateTransform(180);
                btnNext.LayoutTransform = new System.Windows.Media.RotateTransform(180);
            }
        }

        public Inform(SupportCategories[] sc, bool isRemoteAssist, Configurator.ServiceProperties contactProperty)
        {
            this.InitializeComponent();
            //If the language is bidirectional, the flow direction needs to be reversed.
            if (SFSettings.isBidirectionalLanguage())
            {
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                btnBack.LayoutTransform = new System.Windows.Media.RotateTransform(180);
                btnNext.LayoutTransform = new System.Windows.Media.RotateTransform(180);
            }
            supptCategory = sc;
            bIsRemoteAssist = isRemoteAssist;
            ContactProperty = contactProperty;
            // Hooked only by this constructor, so the back-history cleanup runs only for pages
            // that were built with support categories.
            this.Unloaded += new RoutedEventHandler(Inform_Unloaded);
        }

        private void Inform_Unloaded(object sender, RoutedEventArgs e)
        {
            // Casts the main window to BelneVel and removes the most recent back entry from its
            // main frame. Any other main window type makes the cast throw.
            BelneVel main = (BelneVel)System.Windows.Application.Current.MainWindow;
            main.cfMainFrame.NavigationService.RemoveBackEntry();
        }

        private void btnBack_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            NavigationService.Navigate(new Contact());
        }

        private void btnHome_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Stored as the string "true", not as a bool, so readers must compare it as a string.
            System.Windows.Application.Current.Properties["PromptFeedback"] = "true";
            NavigationService.Navigate(new DiagnoseMain());
        }

        /// <summary>
        /// Saves whatever is typed, even empty values, and skips validation. Unlike goNext, it
        /// stores CountryISO rather than CountryName.
        /// </summary>
        private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            regInfo.Email = txtEmail.Text;
            regInfo.FirstName = txtFirstName.Text;
            regInfo.LastName = txtLastName.Text;
            regInfo.Phone = txtPhone.Text;
            regInfo.CountryISO = this.countryIso;

            System.Windows.Application.Current.Properties["RegistrationInfo"] = regInfo;
            regInfo.saveRegInfo();
            System.Windows.Application.Current.Properties["SaveRegistrationInfo"] = false;
            NavigationService.Navigate(new Analize());
        }

        private void btnNext_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            goNext();
        }

        private void cbxLocation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void goNext()
        {
            // Every check runs before any early return, so all missing fields are highlighted in
            // one pass instead of one at a time.
            bool bAllRequiredFilled = true;

            if (string.IsNullOrEmpty(txtFirstName.Text))
            {
                bAllRequiredFilled = false;
                lblFirstName.SetResourceReference(System.Windows.FrameworkElement.StyleProperty, "trigRequiredField");
            }
            if (string.IsNullOrEmpty(txtLastName.Text))
            {
                bAllRequiredFilled = false;
                lblLastName.SetResourceReference(System.Windows.FrameworkElement.StyleProperty, "trigRequiredField");
            }
            if (string.IsNullOrEmpty(txtPhone.Text))
            {
                bAllRequiredFilled = false;
                lblPhone.SetResourceReference(System.Windows.FrameworkElement.StyleProperty, "trigRequiredField");
            }
            // An email fails when it is empty or has no '@'. The confirmation box is only checked
            // for being non-empty here; whether it matches is checked later.
            if (string.IsNullOrEmpty(txtEmail.Text) || !IsValidEmailAddress(txtEmail.Text))
            {
                bAllRequiredFilled = false;
                lblEmail.SetResourceReference(System.Windows.FrameworkElement.StyleProperty, "trigRequiredField");
            }
            if (string.IsNullOrEmpty(txtConfirmEmail.Text))
            {
                bAllRequiredFilled = false;
                lblEmailConf.SetResourceReference(System.Windows.FrameworkElement.StyleProperty, "trigRequiredField");
            }
            if (!bAllRequiredFilled)
            {
                lblRequired.Content = SFSettings.getResourceTranslation("GA_RequiredInfo");
                return;
            }

            if (txtEmail.Text.ToLower().Trim() != txtConfirmEmail.Text.ToLower().Trim())            
            {
                lblRequired.Content = SFSettings.getResourceTranslation("GA_EmailMatch");
                return;
            }

            // A failed save shows the message and stack trace, but the navigation below still
            // happens.
            try
            {
                regInfo.Email = txtEmail.Text;
                regInfo.FirstName = txtFirstName.Text;
                regInfo.LastName = txtLastName.Text;
                regInfo.Phone = txtPhone.Text;
                regInfo.CountryName = this.countryName;

                System.Windows.Application.Current.Properties["RegistrationInfo"] = regInfo;
                regInfo.saveRegInfo();
                System.Windows.Application.Current.Properties["SaveRegistrationInfo"] = false;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message + ex.StackTrace);
            }


            NavigationService.Navigate(new RAProgress(supptCategory, bIsRemoteAssist, ContactProperty));
        }

        
        /// <summary>
        /// Accepts any non-null string that contains '@', so "x@" passes and null fails.
        /// </summary>
        static public bool IsValidEmailAddress(string sEmail)
        {
            if (sEmail == null)
                return false;

            if (sEmail.Contains("@"))
                return true;
            else
                return false;
        }
        private void hypAboutData_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the privacy page through the shell; any failure to start it is ignored.
                System.Diagnostics.Process.Start("http://www.vendor.example/country/us/en/wwprivacy.html");
            }
            catch
            {
            }
        }

        private void Page_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Reuses the RegistrationInfo shared by earlier pages, so edits here show up wherever
            // that property is read.
            regInfo = (GalroMex.Classes.RegistrationInfo)System.Windows.Application.Current.Properties["RegistrationInfo"];
            if (regInfo != null)
            {
                // Inserting a firstname of 'NotProvided' take back into account here and display empty box
                // for it.
                if ("NotProvided" == regInfo.FirstName)
                    txtFirstName.Text = "";
                else
                    txtFirstName.Text = regInfo.FirstName;
                // As with the first name, a stored value equal to the fixed string compared here
                // is shown as an empty box.
                if ("NotProvided" == regInfo.LastName)
                    txtLastName.Text = "";
                else
                    txtLastName.Text = regInfo.LastName;
                // When the stored email equals the fixed string, both email boxes stay empty.
                // Otherwise the confirmation box is filled too, so a saved address passes the
                // match check without retyping.
                if ("support@vendor.example" == regInfo.Email)
                    txtEmail.Text = "";
                else
                {
                    txtEmail.Text = regInfo.Email;
                    txtConfirmEmail.Text = regInfo.Email;
                }

                if ("555-555-5555" == regInfo.Phone)
                    txtPhone.Text = "";
                else
                    txtPhone.Text = regInfo.Phone;
            }
            else
            {
                // A new object is stored right away, so BindCountries and the save handlers always
                // find one.
                regInfo = new GalroMex.Classes.RegistrationInfo();
                System.Windows.Application.Current.Properties["RegistrationInfo"] = regInfo;
            }

            // Runs after regInfo is set because it reads regInfo.CountryISO.
            BindCountries();

            // Set on every load; goNext and Cancel set it back to false after saving.
            System.Windows.Application.Current.Properties["SaveRegistrationInfo"] = true;
        }

        /// <summary>
        /// Picks the country from the supported ISO list: a saved CountryISO takes priority, and
        /// otherwise the current region's two-letter code is used. For example, a saved "US"
        /// becomes "us" and matches a node named "US". A null regInfo throws here, and the error is
        /// shown in a message box.
        /// </summary>
        public void BindCountries()
        {
            try
            {
                List<string> countryNames = new List<string>();                
                
                string defaultValue = RegionInfo.CurrentRegion.TwoLetterISORegionName.ToLower();

                //If registration info has been saved, populate the list according to reg info
                //Else, populate according to the default value
                bool bUseRegInfo = false;
                if (!string.IsNullOrEmpty(regInfo.CountryISO))
                {
                    bUseRegInfo = true;
                }

                //Get the list of supported countries
                string countryDisplayName = "";
                // Each node's name is the ISO code and its inner text is the display name. A name
                // already seen is skipped, so a later code that shares a display name can never be
                // selected.
                foreach (System.Xml.XmlNode nd in SFSettings.getHPSupportedISOs())
                {
                    string iso = nd.Name.ToLower();
                    string name = nd.InnerText;
                    if (!countryNames.Contains(name))
                    {
                        countryNames.Add(name);
                        if (bUseRegInfo)
                        {
                            if (regInfo.CountryISO.ToLower() == iso)
                            {
                                countryDisplayName = name;
                                this.countryIso = iso;
                            }
                        }
                        else
                        {
                            if (defaultValue == iso)
                            {
                                countryDisplayName = name;
                                this.countryIso = iso;
                            }
                        }
                    }
                }
                
               
                countryNames.Sort();
                // countryIso is set inside the loop, but countryName only here, once the loop has
                // finished without an exception.
                countryName = countryDisplayName;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Typing restores the normal label style. Clearing the box does not bring back the
        /// required style; only goNext applies that.
        /// </summary>
        private void txtConfirmEmail_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox txt = (TextBox)sender;
            if (!string.IsNullOrEmpty(txt.Text))
            {
                lblEmailConf.IsEnabled = false;
                lblEmailConf.SetResourceReference(System.Windows.FrameworkElement.StyleProperty, "bodyLabel"); ;
                lblEmailConf.IsEnabled = true;
            }
        }

        private void txtEmail_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox txt = (TextBox)sender;
            // The email label is restored only once the text also contains '@', which matches the
            // check in goNext.
            if (!string.IsNullOrEmpty(txt.Text) && IsValidEmailAddress(txt.Text))
            {
                lblEmail.IsEnabled = false;
                lblEmail.SetResourceReference(System.Windows.FrameworkElement.StyleProperty, "bodyLabel"); ;
                lblEmail.IsEnabled = true;
            }
        }

        /// <summary>
        /// Same restore rule as the confirmation box: any text clears the highlight on the first
        /// name label.
        /// </summary>
        private void txtFirstName_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox txt = (TextBox)sender;
            if (!string.IsNullOrEmpty(txt.Text))
            {
                lblFirstName.IsEnabled = false;
                lblFirstName.SetResourceReference(System.Windows.FrameworkElement.StyleProperty, "bodyLabel"); ;
                lblFirstName.IsEnabled = true;
            }
        }

        /// <summary>
        /// Any text clears the highlight on the last name label; an empty box keeps whatever style
        /// it had.
        /// </summary>
        private void txtLastName_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox txt = (TextBox)sender;
            if (!string.IsNullOrEmpty(txt.Text))
            {

                lblLastName.IsEnabled = false;
                lblLastName.SetResourceReference(System.Windows.FrameworkElement.StyleProperty, "bodyLabel"); ;
                lblLastName.IsEnabled = true;
            }
        }

        /// <summary>
        /// Any text clears the highlight on the phone label; the content is not checked beyond
        /// being non-empty.
        /// </summary>
        private void txtPhone_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox txt = (TextBox)sender;
            if (!string.IsNullOrEmpty(txt.Text))
            {
                lblPhone.IsEnabled = false;
                lblPhone.SetResourceReference(System.Windows.FrameworkElement.StyleProperty, "bodyLabel");
                lblPhone.IsEnabled = true;
            }
        }
    }
}
