/*
 * Shows the user's country and the contact services for it, each as a button that opens a web
 * link, runs a program, or starts a phone, remote-assistance or in-app page or window flow.
 * Page_Loaded reads the shared session and registration info from Application.Current.Properties
 * and fills the country list with BindCountries. It then saves the registration and calls
 * loadContactOptions, which fetches services on a BackgroundWorker and builds the buttons in the
 * completed handler. Each button's Tag is a two-element array of a contact type and a payload, and
 * btnContact_Click acts on it and records the outcome through the session's resource fields and
 * addResourceInfo. Choosing another country saves it and reloads the list; bHasLoaded keeps that
 * from happening before the first load completes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using GalroMex.Classes;
using System.ComponentModel;
using System.Diagnostics;
using GARRIRAConfigReader;
using Configurator;
using System.Management;
using HP.ActiveSupportLibrary.Issues;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using System.Xml;

using HP.ActiveSupportLibrary;
using GalroMex.DialogWindows;
using GalroMex;

namespace GalroMex.Pages.Assist
{
    /// <summary>
    /// Interaction logic for Contact.xaml
    /// </summary>
    public partial class Contact : Page
    {
        #region Variables
        /// <summary>
        /// Taken from Application.Current.Properties in Page_Loaded, or created new there when
        /// absent; its country is written back and saved whenever one is found or chosen.
        /// </summary>
        private RegistrationInfo regInfo;
        /// <summary>
        /// Shared helper used here for translations, the supported-country list, file paths, text
        /// cleaning and launching programs.
        /// </summary>
        csSettings SFSettings = new csSettings();

        /// <summary>
        /// A new worker is created by every loadContactOptions call, so this holds only the most
        /// recent one.
        /// </summary>
        private BackgroundWorker bgContacts;

        /// <summary>
        /// Filled on the worker thread by bgContacts_DoWork and read on the UI thread in
        /// bgContacts_RunWorkerCompleted; every element is cast to ServiceProperties there.
        /// </summary>
        private System.Collections.ArrayList arrC; //ContactServices
        /// <summary>
        /// Stays false until the first contact load completes, so the selection that BindCountries
        /// makes during Page_Loaded does not trigger a save and reload in
        /// cbxLocation_SelectionChanged.
        /// </summary>
        private bool bHasLoaded = false;

        /// <summary>
        /// Page_Loaded navigates away when this is null, so the click and selection handlers assume
        /// it is set.
        /// </summary>
        private HPSFSession SFSession;

        /// <summary>
        /// Lower-case ISO code of the found or chosen country; it stays null until BindCountries or
        /// a selection finds a match, and keeps its old value when a later search finds none.
        /// </summary>
        private string countryIso;
        /// <summary>
        /// Display name paired with countryIso; BindCountries sets it to an empty string when no
        /// country matches.
        /// </summary>
        private string countryName;

        #endregion

        public Contact()
        {
            System.Windows.Window mainW = (GalroMex.BelneVel)(Application.Current.MainWindow);
            this.SizeChanged += Contact_SizeChanged;
            InitializeComponent();
            // Kept disabled until the contact list has loaded; the completed handler enables it.
            btnBack.IsEnabled = false;
            // For right-to-left languages the whole page is mirrored and the back button is turned
            // 180 degrees so its arrow still points backwards.
            if (SFSettings.isBidirectionalLanguage())
            {
                FlowDirection = System.Windows.FlowDirection.RightToLeft;
                btnBack.LayoutTransform = new System.Windows.Media.RotateTransform(180);

            }


            // Unloaded detaches the Closing handler and Page_Loaded attaches it again, so the main
            // window never holds it while the page is away.
            Unloaded += Contact_Unloaded;

            Application.Current.MainWindow.Closing += MainWindow_Closing;
        }

        /// <summary>
        /// Caps both scroll viewers by page height. A height of 600 gives 120 (20%), 650 gives 195
        /// (30%), and 700 or more gives a fixed 380 scaled by the ScaleFactor property, e.g. 475 at
        /// 1.25.
        /// </summary>
        private void Contact_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            double newH = e.NewSize.Height;

            if (newH < 620)
            {
                newH = newH * .20;
            }
            else if (newH < 700)
            {
                newH = newH * .30;
            }
            else
            {
                // ScaleFactor must be stored in the application properties as a boxed double, or
                // this unboxing cast throws.
                double ScaleFactor = (double)Application.Current.Properties["ScaleFactor"];
                newH = 380 * ScaleFactor;
            }
            scvContacts.MaxHeight = newH;
            scvContacts1.MaxHeight = newH;
        }

        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
        }

        private void Contact_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            Application.Current.MainWindow.Closing -= MainWindow_Closing;
        }

        /// <summary>
        /// Finishes the session's assist record. AssistInformation is 1 only when an email is
        /// stored, and the problem text is copied after illegal XML characters are removed. regInfo
        /// must already be set, which Page_Loaded does whenever the session exists.
        /// </summary>
        private void addExitSession()
        {
            if (SFSession != null)
            {
                SFSession.AssistSurvey = 0;
                if (!string.IsNullOrEmpty(regInfo.Email))
                {
                    SFSession.AssistInformation = 1;
                }
                else
                {
                    SFSession.AssistInformation = 0;
                }
                if (!string.IsNullOrEmpty(regInfo.ProblemDescription))
                {
                    SFSession.AssistProblemText = SFSettings.StripIllegalXMLChars(regInfo.ProblemDescription);
                }

                // The duration is recorded and the feedback dialog offered when no contact was
                // chosen, or when it was neither "Phone" nor anything starting with "hpremote"
                // (any case).
                if (!string.IsNullOrEmpty(SFSession.AssistContact))
                {
                    if (SFSession.AssistContact != "Phone")
                    {
                        if (!SFSession.AssistContact.ToLower().StartsWith("hpremote"))
                        {
                            TimeSpan tsDur = DateTime.Now - SFSession.AssistDurationTime;
                            SFSession.AssistDuration = tsDur.Days + "." + tsDur.Hours + "." + tsDur.Minutes + "." + tsDur.Seconds;
                            Application.Current.Properties["HPSF_Session"] = SFSession;
                            
                            // The feedback dialog appears only when PromptFeedback is exactly the
                            // string "true"; the back and home buttons set it to "false".
                            if ((string)Application.Current.Properties["PromptFeedback"] == "true")
                            {
                                GenMessage feedBack = new GenMessage(GenMessage.GenericMessage.GetFeedback);
                                feedBack.ShowDialog();
                            }
                        }

                   }
               
                }
                else
                {

                    TimeSpan tsDur = DateTime.Now - SFSession.AssistDurationTime;
                    SFSession.AssistDuration = tsDur.Days + "." + tsDur.Hours + "." + tsDur.Minutes + "." + tsDur.Seconds;
                    Application.Current.Properties["HPSF_Session"] = SFSession;
                    
                    if ((string)Application.Current.Properties["PromptFeedback"] == "true")
                    {
                        new GenMessage(GenMessage.GenericMessage.GetFeedback).ShowDialog();
                    }
                }
                
  
            }
        }
        
        /// <summary>
        /// Turns off the feedback prompt before returning to the diagnose page.
        /// </summary>
        private void btnBack_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Application.Current.Properties["PromptFeedback"] = "false";
            NavigationService.Navigate(new DiagnoseMain());
        }

        /// <summary>
        /// Does the same as the back button: no feedback prompt, then the diagnose page.
        /// </summary>
        private void btnHome_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Application.Current.Properties["PromptFeedback"] = "false";
            NavigationService.Navigate(new DiagnoseMain());
        }

        private void Page_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Loaded can fire more than once for the same page, so the handler is removed before
            // it is added to keep a single subscription.
            Application.Current.MainWindow.Closing -= MainWindow_Closing;
            Application.Current.MainWindow.Closing += MainWindow_Closing;
            // Country changes are blocked until the contact list finishes loading; the completed
            // handler re-enables the box.
            cbxLocation.IsEnabled = false;

            SFSession = (HPSFSession)Application.Current.Properties["HPSF_Session"];

            // Without a session there is nothing to record contacts against, so the user is sent
            // to the sessions page and nothing else here runs.
            if (SFSession == null)
            {
                NavigationService.Navigate(new Sessions());
                return;
            }

            regInfo = (RegistrationInfo)Application.Current.Properties["RegistrationInfo"];
            if (regInfo == null)
            {
                regInfo = new GalroMex.Classes.RegistrationInfo();
            }
            
            // The list is filled only once per page instance, so returning to the page keeps the
            // earlier items and selection.
            if (!cbxLocation.HasItems)
            {
                this.BindCountries();
            }
            // Without a country found or chosen, the stored one is kept.
            if (countryIso != null)
            {
                regInfo.CountryISO = countryIso;
                regInfo.CountryName = countryName;
            }
            // The session's location is taken from the registration info, which may still hold the
            // previously stored country.
            SFSession.AssistLocation = regInfo.CountryISO;

            // The registration info is shared, saved to storage, and SaveRegistrationInfo is set
            // to false before contacts are loaded.
            Application.Current.Properties["RegistrationInfo"] = regInfo;
            regInfo.saveRegInfo();
            Application.Current.Properties["SaveRegistrationInfo"] = false;

            loadContactOptions();

        }


        /// <summary>
        /// Builds the country list from the supported-ISO nodes, where a node's name is the ISO
        /// code and its inner text the display name. Names are kept once, so when two nodes share a
        /// name only the first node's code can be matched. Matching ignores case: a stored "DE"
        /// matches node "de" and makes its name the selection and "de" the countryIso.
        /// </summary>
        public void BindCountries()
        {
            try
            {
                List<string> lstC = new List<string>();

                String strUserLocation = SFSettings.getUserLocation();
                bool country_found = false;
                bool regInfo_found = false;

                // A stored country counts as found only if a supported ISO matches it. Otherwise
                // the user location is not tried, the placeholder is shown and tDisplay stays
                // empty.
                if (!string.IsNullOrEmpty(regInfo.CountryISO))
                {
                    regInfo_found = true;
                }

                String tDisplay = "";
                foreach (System.Xml.XmlNode xNode in SFSettings.getHPSupportedISOs())
                {
                    string cIso = xNode.Name.ToLower();
                    string cName = xNode.InnerText;
                    if (!lstC.Contains(cName))
                    {
                        lstC.Add(cName);
                        if (regInfo_found)
                        {
                            if (regInfo.CountryISO.ToLower() == cIso)
                            {
                                tDisplay = cName;
                                countryIso = cIso;
                                country_found = true;
                            }
                        }
                        else
                        {
                            // With no stored country, the user's location is compared with each
                            // ISO code instead.
                            if (strUserLocation.ToLower() == cIso)
                            {
                                tDisplay = cName;
                                countryIso = cIso;
                                country_found = true;
                            }
                        }
                    }
                }
                // Sorting happens after matching, so the selected index is found again by name in
                // the loop below.
                lstC.Sort();
                countryName = tDisplay;
                int iy = 0;
                int iSelectCountry = 0;
                foreach (string sListItem in lstC)
                {
                    cbxLocation.Items.Add(sListItem);
                    if (sListItem == tDisplay)
                    {
                        cbxLocation.SelectedItem = sListItem;
                        iSelectCountry = iy;
                    }
                    iy++;
                }
                // The placeholder is a ComboBoxItem, not a string, so cbxLocation_SelectionChanged
                // ignores it. Inserting it at index 0 keeps it at the top while the contact area
                // and footer stay hidden until a real country is picked.
                if (!country_found)
                {
                    ComboBoxItem cbi = new ComboBoxItem();
                    cbi.Content =SFSettings.getResourceTranslation("GA_SelCountry");
                    cbi.IsSelected = true;
                    cbi.FontSize = 16;
                    cbi.SetResourceReference(ComboBoxItem.StyleProperty, "NoirMouseComboBoxItem");
                    cbxLocation.Items.Insert(0,cbi);
                    txtSelectCountry.Visibility = System.Windows.Visibility.Visible;
                    brdContacts.Visibility = System.Windows.Visibility.Collapsed;
                    spFooter.Visibility = System.Windows.Visibility.Collapsed;
                   
                }
                else
                {
                    // A matched country is also passed to the support library before any contacts
                    // are loaded.
                    cbxLocation.SelectedIndex = iSelectCountry;
                    HP.ActiveSupportLibrary.ActiveSupportLibrary ASL = new ActiveSupportLibrary();
                    ASL.setHPSFCountry(countryIso);
                }
            }
            catch (Exception x)
            {
                // Any failure while reading or matching countries is shown to the user and leaves
                // the list as far as it got.
                MessageBox.Show(x.Message);
            }
        }

        /// <summary>
        /// Like BindCountries but matches only the stored ISO code, adds no placeholder and does
        /// not call the support library. regInfo.CountryISO must not be null. With no match the
        /// item at index 1 is selected, e.g. "B" in the sorted list A, B, C.
        /// </summary>
        public void BindCountries2()
        {
            List<string> lstC = new List<string>();
            string tDisplay = "";
            foreach (System.Xml.XmlNode xNode in SFSettings.getHPSupportedISOs())
            {
                string cIso = xNode.Name.ToLower();
                string cName = xNode.InnerText;
                if (!lstC.Contains(cName))
                {
                    lstC.Add(cName);
                    if (regInfo.CountryISO.ToLower() == cIso)
                    {
                        tDisplay = cName;                     
                    }
                }
            }
            lstC.Sort();
            int iy = 0;
            int iTDisplay = 1;
            foreach (string sListItem in lstC)
            {
                cbxLocation.Items.Add(sListItem);
                if (sListItem == tDisplay)
                {
                    iTDisplay = iy;
                }
                iy++;
            }
            cbxLocation.SelectedIndex = iTDisplay;
        }
        /// <summary>
        /// Old buttons are cleared and the loading label shown before the worker starts, so stale
        /// entries are not visible while the new list is fetched.
        /// </summary>
        private void loadContactOptions()
        {
            spType0.Children.Clear();
            spType1.Children.Clear();
            spType2.Children.Clear();

            lblLoading.Visibility = System.Windows.Visibility.Visible;
            bgContacts = new BackgroundWorker();
            bgContacts.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgContacts_RunWorkerCompleted);
            bgContacts.DoWork += new DoWorkEventHandler(bgContacts_DoWork);
            bgContacts.RunWorkerAsync();

        }

        /// <summary>
        /// Runs on a thread-pool thread and must not touch controls; the services go into arrC, and
        /// e.Result is only set when the fetch fails.
        /// </summary>
        private void bgContacts_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                ContactHelper ch = new ContactHelper();
                arrC = ch.getContactServices();
            }
            catch (Exception x)
            {
                // On failure the completed handler ends the loading state, shows the message and
                // lists no services.
                e.Result = x;
            }
        }

        /// <summary>
        /// Runs on the UI thread once the fetch ends. It re-enables the controls, marks the page as
        /// loaded and builds one row per service: a button followed by a title, an optional note
        /// and an optional description.
        /// </summary>
        private void bgContacts_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                return;
            }
            lblLoading.Visibility = System.Windows.Visibility.Collapsed;
            btnBack.IsEnabled = true;
            bHasLoaded = true;
            cbxLocation.IsEnabled = true;  
            spType0.Children.Clear();
            spType1.Children.Clear();
            // On a failed fetch the message is shown and no rows are built, but the controls stay
            // enabled.
            if (e.Result is Exception)
            {
                MessageBox.Show(((Exception)e.Result).Message);
                return;
            }
           
            try
            {
                // Each element of arrC must be a ServiceProperties, and its Type must convert to
                // an integer; a failure here leaves the handler as an exception.
                for (int i = 0; i < arrC.Count; i++)
                {
                    ServiceProperties arrC_i = (ServiceProperties)arrC[i];
                                        
                    Button btnC = new Button();
                    btnC.SetResourceReference(Button.StyleProperty, "NoirMouseButton");
                    btnC.ToolTip = arrC_i.DisplayName;
                    btnC.Click += new System.Windows.RoutedEventHandler(this.btnContact_Click);

                    TextBlock tbC = new TextBlock();
                    tbC.SetResourceReference(TextBlock.StyleProperty, "bodyText");
                    tbC.Text = arrC_i.DisplayName;
                    tbC.TextWrapping = System.Windows.TextWrapping.Wrap;
                    tbC.Margin = new System.Windows.Thickness(0, 10, 0, 0);

                    tbC.VerticalAlignment = System.Windows.VerticalAlignment.Center;

                    StackPanel spHeader = new StackPanel();
                    spHeader.Width = 650;
                    tbC.Width = 450;
                    spHeader.Orientation = System.Windows.Controls.Orientation.Horizontal;
                    spHeader.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    spHeader.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    spHeader.Children.Add(tbC);
                    // Services that need the internet get an orange note beside the title when the
                    // InternetConnection property, a boxed bool, is false.
                    if (arrC_i.Internet == "1")
                    {
                        if (!(bool)Application.Current.Properties["InternetConnection"])
                        {
                            TextBlock tbStar = new TextBlock();
                            tbStar.SetResourceReference(TextBlock.StyleProperty, "bodyTextOrangeDialog");
                            tbStar.Margin = new System.Windows.Thickness(10, 10, 0, 0);
                            tbStar.Text = SFSettings.getResourceTranslation("GA_Contact_InetConReq");
                            tbStar.Width = 175;
                            tbStar.TextWrapping = System.Windows.TextWrapping.Wrap;                        
                            spHeader.Children.Add(tbStar);
                            tbStar.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                        }
                    }

                    TextBlock tbD = new TextBlock();                    
                    tbD.Text = arrC_i.Description;
                    tbD.TextTrimming = TextTrimming.None;                    
                    tbD.TextWrapping = System.Windows.TextWrapping.Wrap;
                    tbD.VerticalAlignment = VerticalAlignment.Stretch;
                    tbD.HorizontalAlignment = HorizontalAlignment.Left;
                    tbD.Width = 450;
                    tbD.Margin = new System.Windows.Thickness(0, 3, 0, 0);
                    tbD.SetResourceReference(TextBlock.StyleProperty, "bodyTextSmall");

                    StackPanel spC = new StackPanel();
                    spC.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                    spC.Children.Add(spHeader);
                    // The description line is added only when the service has one, which avoids an
                    // empty gap under the title.
                    if (!(string.IsNullOrEmpty(tbD.Text)))
                    {
                            spC.Children.Add(tbD);
                    }                   

                    // Tag layout read by btnContact_Click: [0] is the contact type, [1] the
                    // payload, a ServiceProperties for types 1 to 3 and the command string for all
                    // others.
                    object[] o = new object[2];

                    // Types 2 and 3 get a larger button with a people icon and more vertical
                    // spacing; every other type gets a smaller arrow button.
                    if ((arrC_i.Type == "2") || (arrC_i.Type == "3"))
                    {
                        spC.Margin = new System.Windows.Thickness(0, 15, 0, 15);
                        btnC.Margin = new System.Windows.Thickness(20, 5, 35, 0);
                        btnC.Width = 75;
                        btnC.Height = 50;
                        System.Windows.Media.Imaging.BitmapImage bm = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Resources/Shared/peopleTalkingColor.png", UriKind.Relative));
                        Image iC = new Image();
                        iC.Width = 45;
                        iC.Source = bm;
                        StackPanel ibC = new StackPanel();
                        ibC.Orientation = System.Windows.Controls.Orientation.Horizontal;
                        ibC.Children.Add(iC);
                        btnC.Content = ibC;
                    }
                    else
                    {
                        spC.Margin = new System.Windows.Thickness(0, 5, 0, 5);
                        btnC.Content = new Image();
                        btnC.Margin = new System.Windows.Thickness(25, 5, 45, 0);
                        btnC.Width = 60;
                        btnC.Height = 45;

                        System.Windows.Media.Imaging.BitmapImage bm = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Resources/Shared/Next.png", UriKind.Relative));
                        Image iC = new Image();
                        iC.Width = 26;
                        iC.Source = bm;
                        ((Image)btnC.Content).Width = iC.Width;
                        ((Image)btnC.Content).Source = iC.Source;

                    }
                    // In right-to-left languages each arrow or icon button is turned 180 degrees,
                    // matching the back button.
                    if (SFSettings.isBidirectionalLanguage())
                    {
                        btnC.LayoutTransform = new System.Windows.Media.RotateTransform(180);
                    }

                    StackPanel spC2 = new StackPanel();
                    spC2.VerticalAlignment = System.Windows.VerticalAlignment.Center;

                    spC2.Margin = new System.Windows.Thickness(5);
                    spC2.Orientation = System.Windows.Controls.Orientation.Horizontal;
                    spC2.Children.Add(btnC);
                    spC2.Children.Add(spC);
                    // Types 2 and 3 use the service name as the contact type, type 1 is "Phone",
                    // other types below 10 go to the same panel as "Web" or "Other", and types 10
                    // and up go to spType0.
                    int iType = System.Convert.ToInt32(arrC_i.Type);
                    switch (iType)
                    {
                        case 2:
                        case 3:
                            // The consumer-queue flag is set per type 2 or 3 service, so when
                            // there are several, the last one processed decides it; "com" sets it
                            // to "False".
                            if (arrC_i.Queue == "com")
                            {
                                Application.Current.Properties["GetAssistConsumerQueue"] = "False";
                            }
                            else
                            {
                                Application.Current.Properties["GetAssistConsumerQueue"] = "True";
                            }

                            spType1.Visibility = System.Windows.Visibility.Visible;
                            // The service name becomes the contact type. btnContact_Click treats
                            // names beginning with "hpremote" in any case as remote assistance,
                            // and a name matching none of its other types only records resource
                            // info.
                            o[0] = arrC_i.ServiceName;
                            o[1] = arrC_i;
                            btnC.Tag = o;
                            // Inserting at index 0 and its separator at index 1 puts each later
                            // type 2 or 3 row above the earlier ones, each followed by its own
                            // separator.
                            spType1.Children.Insert(0, spC2);
                           
                            Border brdSpC = new Border();
                            brdSpC.BorderBrush = System.Windows.Media.Brushes.Gray;
                            brdSpC.BorderThickness = new System.Windows.Thickness(.4);
                            brdSpC.HorizontalAlignment = HorizontalAlignment.Stretch;
                            spType1.Children.Insert(1, brdSpC);

                            brdContacts.Visibility = System.Windows.Visibility.Visible;

                        break;

                        // Phone services are appended in list order and keep their
                        // ServiceProperties for the phone page.
                        case 1:
                            o[0] = "Phone";
                            o[1] = arrC_i;
                            btnC.Tag = o;
                            spType1.Children.Add(spC2);
                            Border brdC1 = new Border();
                            brdC1.BorderBrush = System.Windows.Media.Brushes.Gray;
                            brdC1.BorderThickness = new System.Windows.Thickness(.4);
                            brdC1.HorizontalAlignment = HorizontalAlignment.Stretch;
                            spType1.Children.Add(brdC1);
                            spType1.Visibility = System.Windows.Visibility.Visible;
                            brdContacts.Visibility = System.Windows.Visibility.Visible;

                        break;
                        default:
                            // This includes types 0 and below, which share the panel with the
                            // phone and remote rows.
                            if (iType < 10)
                            {
                                if (arrC_i.Internet == "1")
                                {
                                    o[0] = "Web";
                                    o[1] = arrC_i.Command;
                                }
                                else
                                {
                                    o[0] = "Other";
                                    o[1] = arrC_i.Command;
                                }

                                btnC.Tag = o;
                                spType1.Children.Add(spC2);
                                Border brdC3 = new Border();
                                brdC3.BorderBrush = System.Windows.Media.Brushes.Gray;
                                brdC3.BorderThickness = new System.Windows.Thickness(.4);
                                brdC3.HorizontalAlignment = HorizontalAlignment.Stretch;
                                spType1.Children.Add(brdC3);
                                spType1.Visibility = System.Windows.Visibility.Visible;
                            }
                            else
                            {
                                if (arrC_i.Internet == "1")
                                {
                                    o[0] = "Web";
                                    o[1] = arrC_i.Command;
                                    if (!(bool)Application.Current.Properties["InternetConnection"])
                                    {
                                        // Titles of these services also get the requirement in
                                        // brackets, in addition to the orange note added earlier
                                        // for the same condition.
                                        tbC.Text = tbC.Text + " (" + SFSettings.getResourceTranslation("GA_Contact_InetConReq") + ")";
                                    }
                                }
                                else
                                {

                                    // Offline type 10 services navigate inside the program, type
                                    // 12 starts the self-help analysis, and any other type of 10
                                    // or more runs its command.
                                    if (iType == 10)
                                    {
                                        o[0] = "HPSANav";
                                    }
                                    else if (iType == 12)
                                    {
                                        o[0] = "HPSASelfHelpAnalyze";
                                    }
                                    else {
                                        o[0] = "Other";
                                    }
                                    o[1] = arrC_i.Command;

                                }
                                
                                btnC.Tag = o;
                                spType0.Children.Add(spC2);
                                Border brdC2 = new Border();
                                brdC2.BorderBrush = System.Windows.Media.Brushes.Gray;
                                brdC2.BorderThickness = new System.Windows.Thickness(.4);
                                brdC2.HorizontalAlignment = HorizontalAlignment.Stretch;
                                spType0.Children.Add(brdC2);
                                spType0.Visibility = System.Windows.Visibility.Visible;
                            }
                        break;
                    }
                }
                
            }
            catch (Exception x)
            {
                throw x;
            }
        }
       
        /// <summary>
        /// The two expanders exclude each other: opening one closes the other, and both handlers
        /// skip this until expSelf has initialized.
        /// </summary>
        private void expSelf_Expanded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (expSelf.IsInitialized)
            {
                expHP.IsExpanded = false;
            }
        }

        private void expHP_Expanded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (expSelf.IsInitialized)
            {
                expSelf.IsExpanded = false;
            }
        }

        /// <summary>
        /// Acts only on real country names once the first load is done. It finds the ISO code whose
        /// name equals the selection, taking the first match, and stores it in the session,
        /// registration info and support library. It then reloads the contacts and shows the
        /// contact area.
        /// </summary>
        private void cbxLocation_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {

            if (cbxLocation != null)
            {
                if ((cbxLocation.SelectedItem is string) && (bHasLoaded))
                {


                    // When no node's name equals the selection, countryIso and countryName keep
                    // their previous values and those are saved again.
                    foreach (System.Xml.XmlNode xNode in SFSettings.getHPSupportedISOs())
                    {
                        string cIso = xNode.Name.ToLower();
                        string cName = xNode.InnerText;
                        if (cbxLocation.SelectedValue.ToString() == cName)
                        {
                            countryIso = cIso;
                            countryName = cName;
                            break;
                        }
                    }

                    SFSession.AssistLocation = countryIso;
                    regInfo.CountryISO = countryIso;
                    regInfo.CountryName = countryName;

                    Application.Current.Properties["RegistrationInfo"] = regInfo;
                    regInfo.saveRegInfo();
                    Application.Current.Properties["SaveRegistrationInfo"] = false;

                    HP.ActiveSupportLibrary.ActiveSupportLibrary ASL = new ActiveSupportLibrary();
                    ASL.setHPSFCountry(countryIso);
                    // The list is reloaded once the new country is stored, since the contact
                    // services are read for the stored country.
                    loadContactOptions();
                    txtSelectCountry.Visibility = System.Windows.Visibility.Collapsed;
                    brdContacts.Visibility = System.Windows.Visibility.Visible;

                }
            }
        }

        /// <summary>
        /// Every click resets the session's resource fields and assumes success; a branch that
        /// fails sets the result to Failed, and the finally block records the resource even after
        /// an exception.
        /// </summary>
        private void btnContact_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                Button btnC = (Button)sender;
                object[] o = (object[])btnC.Tag;
                string contactType = (string)o[0];

                SFSession.AssistContact = contactType;
                SFSession.ResourceDuration = "n/a";
                SFSession.ResourceDurationTime = DateTime.Now;
                SFSession.ResourceIsCustomUI = "0";
                SFSession.ResourceLaunch = HPSFSession.ResourceLaunchEnum.Contact;
                SFSession.ResourceName = contactType;
                SFSession.ResourceResult = HPSFSession.ResourceResultEnum.Succeeded;
                SFSession.ResourceType = HPSFSession.ResourceTypeEnum.NotAvailable;
                SFSession.ResourceTypeString = "n/a";

                if (contactType == "Web")
                {
                    string args = (string)o[1];
                    try
                    {
                        if (args.ToLower().StartsWith("http") || args.ToLower().StartsWith("www"))
                        {
                            if (args.ToLower().StartsWith("www"))
                            {
                                args = "http://" + args;
                            }                           
                            Process.Start(args);
                        }
                        else
                        {
                            launchFile(args);
                        }
                    }
                    catch (Exception)
                    {
                        // A failure to open the link marks only this resource as failed and still
                        // lets the finally block record it.
                        SFSession.ResourceResult = HPSFSession.ResourceResultEnum.Failed;
                    }
                }
                else if (contactType.ToLower().StartsWith("hpremote"))
                {
                    bool bWeAreGood = true;
                    ContactHelper ch = new ContactHelper();
                    ServiceProperties spp = (ServiceProperties)o[1];
                    Application.Current.Properties["RAServiceProperties"] = spp;

                    Application.Current.Properties["RAServiceURL"] = spp.RAServiceURL;

                    // If building the data file throws, the consent dialog never opens and the
                    // outer catch marks the resource as failed.
                    createSendDataFile();
                    RAConsent raConsent = new RAConsent(ch.loadDiscFilename(spp.ServiceName, spp.CountryCode));
                    raConsent.ShowDialog();
                    try
                    {
                        File.Delete(Environment.GetEnvironmentVariable("temp") + @"\RADataSent.txt");

                    }
                    catch
                    {
                    }

                    // Declining consent ends the flow here and leaves the user on this page.
                    if (raConsent.DialogResult.Value == false)
                    {
                        bWeAreGood = false;
                    }
                    if (bWeAreGood)
                    {
                        WarrantyInfo warratyinfo = new WarrantyInfo(true);
                        // The warranty dialog is shown only when its own consent flag is set, and
                        // it is closed either way before moving on to the analysis page.
                        if (warratyinfo.bConsentIsGiven)
                        {
                            warratyinfo.ShowDialog();
                        }
                        warratyinfo.Close();
                        NavigationService.Navigate(new Analize());
                    }

                }
                else if (contactType == "Phone")
                {
                    // The phone page reads the chosen service from the same RAServiceProperties
                    // key that remote assistance uses.
                    ServiceProperties spp = (ServiceProperties)o[1];
                    Application.Current.Properties["RAServiceProperties"] = spp;
                    NavigationService.Navigate(new StandardPhone());
                }
                else if (contactType == "HPSANav")
                {
                    // The command is a type name. If it contains "pages" in any case, a Page is
                    // created and navigated to; otherwise a Window is created and shown modally. A
                    // name that does not resolve makes Type.GetType return null, and the resulting
                    // exception marks the resource as failed.
                    string sArgs = (string)o[1];
                    Type type;
                    if (sArgs.ToLower().Contains("pages"))
                    {
                        type = Type.GetType(sArgs);
                        System.Windows.Controls.Page p = (System.Windows.Controls.Page)Activator.CreateInstance(type);

                        NavigationService.Navigate(p);

                    }
                    else
                    {
                        type = Type.GetType(sArgs);
                        Window w = (System.Windows.Window)Activator.CreateInstance(type);
                        w.ShowDialog();
                    }

                }
                else if (contactType == "HPSASelfHelpAnalyze")
                {
                    // The flag is set before navigating so the analysis page can read it when it
                    // loads.
                    Application.Current.Properties["HPSASelfHelpAnalyze"] = "True";
                    NavigationService.Navigate(new MaintainAnalyzing());
                }

                else if (contactType == "Other")
                {
                    string sArgs = (string)o[1];
                    launchFile(sArgs);
                }
            }
            catch (Exception)
            {
                SFSession.ResourceResult = HPSFSession.ResourceResultEnum.Failed;
            }
            finally
            {
                SFSession.addResourceInfo();
            }
        }
        /// <summary>
        /// Concatenates the system-info XML, the two issue-result XML files (each only if it
        /// exists) and the serialized registration info into %temp%\RADataSent.txt. The result is
        /// several XML documents joined as plain text, not one document, and any error goes back to
        /// the caller.
        /// </summary>
        private void createSendDataFile()
        {
            try
            {
                StringBuilder strsendXml = new StringBuilder();
                if (System.IO.File.Exists(SFSettings.getLogPath() + "systeminfosi.xml"))
                {
                    strsendXml.Append(System.IO.File.ReadAllText(SFSettings.getLogPath() + "systeminfosi.xml"));
                }

                if (System.IO.File.Exists(SFSettings.getAssetAgentPath() + "issueresultmobile.xml"))
                {
                    strsendXml.Append(System.IO.File.ReadAllText(SFSettings.getAssetAgentPath() + "issueresultmobile.xml"));

                }

                if (System.IO.File.Exists(SFSettings.getAssetAgentPath() + "issueresult2.xml"))
                {
                    strsendXml.Append(System.IO.File.ReadAllText(SFSettings.getAssetAgentPath() + "issueresult2.xml"));

                }

                try
                {
                    MemoryStream stream = new MemoryStream();

                    // The registration info is serialized by its runtime type into memory as
                    // UTF-8, and BaseStream is that same MemoryStream, so its bytes are the
                    // serialized XML.
                    XmlSerializer xml = new XmlSerializer(regInfo.GetType());

                    XmlTextWriter xmlTextWriter = new XmlTextWriter(stream, System.Text.Encoding.UTF8);
               
                   xml.Serialize(xmlTextWriter, regInfo);
                   stream = (MemoryStream)xmlTextWriter.BaseStream;

                    strsendXml.Append(UTF8ByteArrayToString(stream.ToArray()));
                }
                catch (Exception ex)
                {
                throw ex;
                }

                try
                {
                    // The file is overwritten on each call, and btnContact_Click deletes it after
                    // the consent dialog closes.
                    System.IO.File.WriteAllText(Environment.GetEnvironmentVariable("temp") + @"\RADataSent.txt", strsendXml.ToString());
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            catch (Exception x)
            {
                throw x;
            }
        }
        /// <summary>
        /// Decodes UTF-8 bytes to a string; a byte-order mark at the start is kept as a character,
        /// and invalid sequences become replacement characters rather than throwing.
        /// </summary>
        private string UTF8ByteArrayToString(byte[] characters)
        {

            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            return encoding.GetString(characters);
        }
        /// <summary>
        /// The program is the command's first word, or its first quoted part, and the rest are
        /// arguments; environment variables are expanded after the split. For example,
        /// "%ProgramFiles%\T\t.exe /a /b" launches "C:\Program Files\T\t.exe" with "/a /b". A failed
        /// launch marks the session's resource as failed.
        /// </summary>
        private void launchFile(string sArg)
        {
            try
            {
                ConfigHelper ch = new ConfigHelper();
                // The arguments are taken from the full command before sArg is overwritten with
                // the program part alone; reversing these two lines would lose the arguments.
                string sInlineArgs = SFSettings.getVariableFromPath(ch.getExecutableArguments(sArg));
                sArg = SFSettings.getVariableFromPath(ch.getExecutableName(sArg));
                // Any result other than Success marks the session resource as failed, but control
                // stays on this page.
                if (SFSettings.launchResource(sArg, sInlineArgs) != HPSFSession.ResourceResultEnum.Success)
                {
                    SFSession.ResourceResult = HPSFSession.ResourceResultEnum.Failed;
                }
            }
            catch (Exception)
            {
                SFSession.ResourceResult = HPSFSession.ResourceResultEnum.Failed;
            }
        }
        private bool IsNumeric(object num)
        {
            try
            {
                
                Convert.ToDouble(num);
                
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Opens the disclaimer as a modal dialog; the page waits until it is closed.
        /// </summary>
        private void hypDisclosure_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            GenMessage DiaGM = new GenMessage(GenMessage.GenericMessage.Disclaimer);
            DiaGM.ShowDialog();
        }

    }
}
