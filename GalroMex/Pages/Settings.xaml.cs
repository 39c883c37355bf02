/*
 * Runs a three-tab WPF settings page: health analysis schedule and update install mode, tune-up
 * tasks and schedule, and general options. Page_Loaded fills every tab through its loader from
 * csSettings and the ConfigHelper held in application properties, then clears the unsaved-change
 * flag. Change handlers set bHasChanged and enable the next button. The next button saves only the
 * selected tab. Switching tabs or unloading the page with pending edits asks through SaveConfirm
 * whether to save that tab or reload it. Saves write through ActiveSupportLibrary and csSettings,
 * then create or delete the matching scheduled task.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Diagnostics;
using Configurator;
using GARRIRAConfigReader;
using HP.ActiveSupportLibrary.Scheduler;
using SplashLib;
using HP.ActiveSupportLibrary;

namespace GalroMex.Pages
{
    public partial class Settings : Page
    {
        /// <summary>
        /// Index of the tab whose edits are pending; tabSettings_SelectionChanged uses it to save
        /// or reload the tab being left, not the one being entered.
        /// </summary>
        private int iTabIndex;
        /// <summary>
        /// Settings reader used by every loader, and by some saves for writes such as tune-up
        /// tasks, the desktop option and warranty opt-in.
        /// </summary>
        private csSettings SFSettings;
        /// <summary>
        /// Write-side library used by the saves for send-data, health frequency and time,
        /// auto-install mode and the tune-up schedule.
        /// </summary>
        private ActiveSupportLibrary api;
        /// <summary>
        /// True once any watched control changes after loading; tab switches and unloading check it
        /// to decide whether to prompt.
        /// </summary>
        private bool bHasChanged;
        /// <summary>
        /// Re-entry guard: saving or reloading a tab inside tabSettings_SelectionChanged can raise
        /// further selection changes, and this flag makes the handler ignore them until the prompt
        /// is handled.
        /// </summary>
        private bool bIsLoading;

        public Settings()
        {
            this.SFSettings = new csSettings();
            this.api = new ActiveSupportLibrary();
            InitializeComponent();

            // For right-to-left languages the whole page is mirrored, and the back and next
            // buttons are also rotated by half a turn.
            if (SFSettings.isBidirectionalLanguage())
            {
                this.FlowDirection = FlowDirection.RightToLeft;
                btnBack.LayoutTransform = new RotateTransform(180);
                btnNext.LayoutTransform = new RotateTransform(180);
            }
        }

		/// <summary>
		/// Values start at 1, while the tab control's indexes start at 0; the constructor below
		/// maps HealthAnalysis, TuneUp and GenericSettings to tabs 0, 1 and 2.
		/// </summary>
		public enum SettingsTabSection {
			HealthAnalysis = 1,
			TuneUp = 2,
			GenericSettings = 3
		}

		/// <summary>
		/// Same setup as the parameterless constructor, but it also opens on a chosen tab.
		/// Page_Loaded later copies the selected index into iTabIndex.
		/// </summary>
		public Settings(SettingsTabSection tab)
        {
            this.SFSettings = new csSettings();
            this.api = new ActiveSupportLibrary();
            InitializeComponent();

            if (SFSettings.isBidirectionalLanguage())
            {
                this.FlowDirection = FlowDirection.RightToLeft;
                btnBack.LayoutTransform = new RotateTransform(180);
                btnNext.LayoutTransform = new RotateTransform(180);
            }

			switch (tab)
			{
				case SettingsTabSection.HealthAnalysis:
					tabSettings.SelectedIndex = 0;
					break;
				case SettingsTabSection.TuneUp:
					tabSettings.SelectedIndex = 1;
					break;
				case SettingsTabSection.GenericSettings:
					tabSettings.SelectedIndex = 2;
					break;
				// A value outside the enum, such as a cast 0 or 7, falls back to the first tab.
				default:
					tabSettings.SelectedIndex = 0;
					break;
			}
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // Leaving the page raises Unloaded, and Settings_Unloaded prompts there if edits are
            // still pending.
            NavigationService.GoBack();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel does not discard anything by itself; pending edits still reach the save
            // prompt in Settings_Unloaded.
            NavigationService.GoBack();
        }

        /// <summary>
        /// Saves only the tab now shown. The flag is cleared first, so edits left on another tab
        /// are no longer tracked after this save.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            //save settings
            bHasChanged = false;
            if (tabSettings.SelectedIndex == 0)
            {
                saveHealthSettings();
            }
            else if (tabSettings.SelectedIndex == 1)
            {
                saveTuneUpSettings();
            }
            else
            {
                saveGeneralSettings();
            }
        }

        /// <summary>
        /// Item order comes from loadAnalysisSettings: 0 is daily, 1 is every N days, 2 is Never.
        /// Daily hides the day picker. Never disables the install-mode choices and the hour picker.
        /// Every N days enables all of them.
        /// </summary>
        private void cbxFrequency_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            bHasChanged = true;
            btnNext.IsEnabled = true;
            if (cbxFrequency.SelectedIndex == 0)
            {
                rbNever.IsEnabled = true;
                rbAuto.IsEnabled = true;
                rbChoose.IsEnabled = true;
                cbxDays.IsEnabled = false;
                cbRecommended.IsEnabled = true;
                cbxHoursWeekly.IsEnabled = true;
                spDays.Visibility = Visibility.Hidden;
            }
            else if (cbxFrequency.SelectedIndex == 2)
            {
                rbNever.IsEnabled = false;
                rbAuto.IsEnabled = false;
                rbChoose.IsEnabled = false;
                cbRecommended.IsEnabled = false;
                cbxDays.IsEnabled = false;
                cbxHoursWeekly.IsEnabled = false;
                spDays.Visibility = Visibility.Visible;
            }
            else
            {
                rbNever.IsEnabled = true;
                rbAuto.IsEnabled = true;
                rbChoose.IsEnabled = true;
                cbxDays.IsEnabled = true;
                cbxHoursWeekly.IsEnabled = true;
                cbRecommended.IsEnabled = true;
                spDays.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Index 3 is the Never item added last in loadTuneUPSettings; the hour and day pickers are
        /// disabled only for it.
        /// </summary>
        private void cbxFrequencyTuneup_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            bHasChanged = true;
            btnNext.IsEnabled = true;
            if (cbxFrequencyTuneup.SelectedIndex == 3)
            {
                cbxHoursTuneup.IsEnabled = false;
                cbxDaysTuneup.IsEnabled = false ;
            }
            else
            {
                cbxHoursTuneup.IsEnabled = true;
                cbxDaysTuneup.IsEnabled = true;
            }
        }

        /// <summary>
        /// Shared handler for radio buttons and check boxes, including the tune-up check boxes
        /// wired up in loadTuneUPSettings.
        /// </summary>
        private void control_Checked(object sender, RoutedEventArgs e)
        {
            bHasChanged = true;
            btnNext.IsEnabled = true;
        }

        private void control_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            bHasChanged = true;
            btnNext.IsEnabled = true;
        }

        /// <summary>
        /// Any exception thrown while showing the session display is swallowed, so the link click
        /// has no visible effect on failure.
        /// </summary>
        private void hypCollected_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.SFSettings.loadSessionDisplay();
            }
            catch(Exception)
            {
                //ignoring because they just clicked
            }
        }

        /// <summary>
        /// Opens a help window for a fixed help URI.
        /// </summary>
        private void hypInfo_Click(object sender, RoutedEventArgs e)
        {
             new DialogWindows.HelpUpdaterProgress("mshelp://oem/?id=hp.npc.hphcimprove");
        }

        /// <summary>
        /// Opens a web page in the default handler; any failure to start it is ignored.
        /// </summary>
        private void hypPrivacy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start("http://welcome.example/country/us/en/wwprivacy.html");
            }
            catch
            { }
        }
        
        /// <summary>
        /// Rebuilds the health analysis tab from scratch, so it can also be called to throw away
        /// unsaved edits. The stored frequency is "Daily", "Never", or one of the day options from
        /// SchedFrequencyOptions; any other value selects the every N days item.
        /// </summary>
        private void loadAnalysisSettings()
        {
            string sSetting = SFSettings.hcFrequency;

            cbxFrequency.Items.Clear();
            cbxDays.Items.Clear();
            cbxHoursWeekly.Items.Clear();

            ComboBoxItem ciDaily = new ComboBoxItem();	//default to daily
            ciDaily.Content = SFSettings.getResourceTranslation("SET_ANAL_Freq1");
            ciDaily.SetResourceReference(System.Windows.FrameworkElement.StyleProperty, "NoirMouseComboBoxItem");
            ComboBoxItem ciWeekly = new ComboBoxItem();
            ciWeekly.Content = SFSettings.getResourceTranslation("SET_ANAL_Freq3"); //every n days
            ciWeekly.SetResourceReference(System.Windows.FrameworkElement.StyleProperty, "NoirMouseComboBoxItem");
            ComboBoxItem ciNever = new ComboBoxItem();
            ciNever.Content = SFSettings.getResourceTranslation("SET_ANAL_Freq0"); //Never
            ciNever.SetResourceReference(System.Windows.FrameworkElement.StyleProperty, "NoirMouseComboBoxItem");

            // IsSelected is set before the items are added; the combo box picks up the selection
            // when the items are added.
            if (sSetting == "Daily")
            {
                spDays.Visibility = Visibility.Hidden;
                ciDaily.IsSelected = true;
            }
            else if (sSetting == "Never")
            {
                // With Never stored, the install-mode choices load disabled, matching what
                // cbxFrequency_SelectionChanged does for index 2.
                ciNever.IsSelected = true;
                rbAuto.IsEnabled = false;
                cbRecommended.IsEnabled = false;
                rbChoose.IsEnabled = false;
                rbNever.IsEnabled = false;
                spDays.Visibility = Visibility.Visible;
            }
            else
            {
                ciWeekly.IsSelected = true;
                spDays.Visibility = Visibility.Visible;
            }
            cbxFrequency.Items.Add(ciDaily);
            cbxFrequency.Items.Add(ciWeekly);
            cbxFrequency.Items.Add(ciNever);

            //load the days
            string sDays = SFSettings.getResourceTranslation("SET_ANAL_Days"); //every N days -- translate:Sun,Mon,Tues,Wed,Thurs,Fri,Sat
            char[] cDelim = {','};
            string[] sDayList = sDays.Split(cDelim);
            string[] dayNum = SFSettings.SchedFrequencyOptions();

            int pos = 0;
            foreach (string sDay in sDayList)
            {
                ComboBoxItem ci = new ComboBoxItem();
                ci.Content = sDay;
                ci.Tag = dayNum[pos];
                // Matches the stored frequency against the option value, so a daily or Never
                // setting matches no entry here.
                if (SFSettings.hcFrequency == dayNum[pos])
                {
                    ci.IsSelected = true;
                }
                ci.SetResourceReference(System.Windows.FrameworkElement.StyleProperty, "NoirMouseComboBoxItem");
                cbxDays.Items.Add(ci);
                pos++;
            }

            // If nothing matched, a day is picked at random: Next(1, 7) returns 1 to 6, so the
            // first entry is not chosen this way.
            if (cbxDays.SelectedIndex < 0)
            {
                Random rand = new Random();
                cbxDays.SelectedIndex = rand.Next(1, 7);
            }


            // The hour list is a comma-separated translated string, and each entry's position is
            // its stored value. A stored run time of "3" selects the fourth range.
            // saveHealthSettings writes SelectedIndex back in the same form.
            string sTimes = SFSettings.getResourceTranslation("TIME_Ranges");

            char[] cDelim2 = { ',' };
            string[] sTimesList = sTimes.Split(cDelim2);
            int i = 0;
            foreach (string sTime in sTimesList)
            {
                ComboBoxItem ci = new ComboBoxItem();
                ci.Content = sTime;
                if (SFSettings.hcRunTime == i.ToString())
                {
                    ci.IsSelected = true;
                }
                ci.SetResourceReference(System.Windows.FrameworkElement.StyleProperty, "NoirMouseComboBoxItem");
                cbxHoursWeekly.Items.Add(ci);
                i++;
            }

            rbAuto.Content = SFSettings.getResourceTranslation("SET_ANAL_SelHow1");
            rbChoose.Content = SFSettings.getResourceTranslation("SET_ANAL_SelHow2");
            rbNever.Content = SFSettings.getResourceTranslation("SET_ANAL_SelHow3");
            // Install mode codes: "0" Never, "1" choose, "2" automatic, "3" automatic plus
            // recommended. Any other value leaves all three radio buttons unchecked.
            string sRes = SFSettings.sfAutoInstall;
            switch (sRes)
            {
                case "0":  //Never
                    rbNever.IsChecked=true;
                    break;
                case "1":    //choose
                    rbChoose.IsChecked = true;
                    break;
                case "2":     //Auto
                    rbAuto.IsChecked = true;
                    break;
                case "3":     //Auto & Recommended
                    rbAuto.IsChecked = true;
                    cbRecommended.IsChecked = true;
                    break;
                default:
                    //don't know so don't select
                    break;

            }

            
        }
        private void loadGenSettings()
        {
            rbCEIYes.Content = SFSettings.getResourceTranslation("COMMON_Yes");
            rbCEINo.Content = SFSettings.getResourceTranslation("COMMON_No");
            rbWarYes.Content = SFSettings.getResourceTranslation("WSD.PIISendInfo");
            rbWarNo.Content = SFSettings.getResourceTranslation("WSD.PIIDontSendInfo");
            // When sending is off, No is checked only if getSendData(true) returns a non-empty
            // value. Otherwise neither button is checked, so the user must choose.
            if (SFSettings.hcSendData)
            {
                rbCEIYes.IsChecked = true;
            }
            else
            {
                if (SFSettings.getSendData(true) != "")
                {
                    rbCEINo.IsChecked = true;
                }
            }

            if (this.SFSettings.isWarrantyOptinSet())
            {
                rbWarYes.IsChecked = true;
            }
            else
            {
                rbWarNo.IsChecked = true;
            }
            cbxDesktop.IsChecked = SFSettings.GenSettingDesktop;

            //version number
            txtVersion.Text = SFSettings.getAppVersion();
            txtCopyright.Text = getResourceTrans("COMMON_Copyright");
        
        }
        private string getResourceTrans(string trans)
        {
            //copyright gets current year
            if (trans == "COMMON_Copyright")
            {
                int currentYear = DateTime.Now.Year;
                return "©" + currentYear.ToString() + " MellaDor Development Company, L.P.";
            }
            return SFSettings.getResourceTranslation(trans);
        }

        /// <summary>
        /// Rebuilds the tune-up tab: one check box per maintenance resource, followed by the
        /// frequency, day and hour pickers. An empty stored task list counts as a first run, and
        /// the defaults then come from each resource's Enabled flag.
        /// </summary>
        private void loadTuneUPSettings()
        {
            bool bFirstTime = false;
            string sDefaultTasks = "";
            if (string.IsNullOrEmpty(SFSettings.TuneupSettingTasks))  //settings haven't been changed by user so load up the defaults
            {
                bFirstTime = true;
            }

            spTuneUp.Children.Clear();
            cbxDaysTuneup.Items.Clear();
            cbxHoursTuneup.Items.Clear();
            //load resources

            ConfigHelper ch = (ConfigHelper)(Application.Current.Properties["ConfigHelper"]);
            // The ConfigHelper must already be stored under this key in application properties;
            // the cast gives null, and the calls then throw, if it is not.
            Maintain TMconfig = ch.getMaintainProperties();
            Configurator.Troubleshoot TRconfig = ch.getTroubleshootProperties();

            //create checkbox for each task in maintains
            foreach (Maintain.Tuneup.Resources.Resource resource in TMconfig.TuneupSection.ResourcesSection.ResourceList)
            {
                string sName = resource.Name;

				// Only resources that also have an entry in the troubleshoot configuration get a
				// check box; the others are skipped, so they cannot be saved as checked.
				Configurator.Troubleshoot.Resource resourceTrObj = TRconfig.getResource(resource.Name);
                if (resourceTrObj != null)
                {
                    string sTitle = ch.getLocalization(resourceTrObj.Title, SFSettings.getAslLanguage());
                    string sdesc = ch.getLocalization(resourceTrObj.Description, SFSettings.getAslLanguage());

                    CheckBox checkBox = new CheckBox();
                    checkBox.SetResourceReference(System.Windows.FrameworkElement.StyleProperty, "NoirMouseCheckBox");
                    checkBox.Content = sTitle;
                    checkBox.ToolTip = sdesc;
                    // Tag holds the resource name; saveTuneUpSettings joins the checked tags into
                    // the stored task list.
                    checkBox.Tag = sName;
                    if (bFirstTime)
                    {
                        if (resource.Enabled == "1")
                        {
                            checkBox.IsChecked = true;
                            sDefaultTasks = sDefaultTasks + resource.Name + ",";
                        }
                    }
                    // Handlers are attached before the stored list is applied below, so checking a
                    // box here already raises control_Checked. Page_Loaded clears bHasChanged
                    // after all loaders run for that reason.
                    checkBox.Checked += new RoutedEventHandler(control_Checked);
                    checkBox.Unchecked += new RoutedEventHandler(control_Checked);
                    checkBox.VerticalAlignment = VerticalAlignment.Center;

                    char[] delimiter = new char[] { ',' };
                    // A task is checked if its name exactly equals one comma-separated entry of
                    // the stored list.
                    string[] sList = SFSettings.TuneupSettingTasks.Split(delimiter);

                    foreach (string s in sList)
                    {
                        if (s == sName)
                        {
                            checkBox.IsChecked = true;
                        }
                    }

                    spTuneUp.Children.Add(checkBox);
                }
            }

            // On a first run the default names are written back without their trailing comma, for
            // example "A,B," becomes "A,B", so the next load is no longer treated as a first run.
            if (bFirstTime && !string.IsNullOrEmpty(sDefaultTasks))
            {
                SFSettings.TuneupSettingTasks = sDefaultTasks.Remove (sDefaultTasks.Length - 1, 1);
            }
            
            //frequency load settings
            string sFrequency = SFSettings.getTuneUpFrequency();

            cbxFrequencyTuneup.Items.Clear();
            ComboBoxItem ciMonthly = new ComboBoxItem();
            ciMonthly.Content = SFSettings.getResourceTranslation("SET_TUNE_Freq1"); //Monthly
            ciMonthly.SetResourceReference(System.Windows.FrameworkElement.StyleProperty, "NoirMouseComboBoxItem");
            // Each Tag is the stored frequency code, and saveTuneUpSettings writes the selected
            // Tag back.
            ciMonthly.Tag = "1";
            cbxFrequencyTuneup.Items.Add(ciMonthly);
            ComboBoxItem ciDays = new ComboBoxItem();
            ciDays.Content = SFSettings.getResourceTranslation("SET_TUNE_Freq2"); //every n days
            ciDays.SetResourceReference(System.Windows.FrameworkElement.StyleProperty, "NoirMouseComboBoxItem");
            ciDays.Tag = "2";
            cbxFrequencyTuneup.Items.Add(ciDays);
            ComboBoxItem ciWeeks = new ComboBoxItem();
            ciWeeks.Content = SFSettings.getResourceTranslation("SET_TUNE_Freq3"); //every n weeks
            ciWeeks.SetResourceReference(System.Windows.FrameworkElement.StyleProperty, "NoirMouseComboBoxItem");
            ciWeeks.Tag = "3";
            cbxFrequencyTuneup.Items.Add(ciWeeks);
            ComboBoxItem ciNever = new ComboBoxItem();
            ciNever.Content = SFSettings.getResourceTranslation("SET_TUNE_Freq0"); //Never
            ciNever.SetResourceReference(System.Windows.FrameworkElement.StyleProperty, "NoirMouseComboBoxItem");
            ciNever.Tag = "0";
            cbxFrequencyTuneup.Items.Add(ciNever);

            //0=Never, 1=Monthly, 2=every N days, 3=every N weeks
            if (sFrequency == "0")
            {
                cbxHoursTuneup.IsEnabled = false;
                cbxDaysTuneup.IsEnabled = false; ;
                cbxFrequencyTuneup.SelectedIndex = 3;
            }
            else
            {
                // Codes 1 to 3 map to indexes 0 to 2. For example, "2" (every N days) selects
                // index 1, and code "0" is handled above as index 3.
                cbxFrequencyTuneup.SelectedIndex = Convert.ToInt32(sFrequency) - 1;
            }
            
            //load days
            string sDay = SFSettings.getTuneUpDay();
            // Offers days 1 through 28 as indexes 0 to 27; saveTuneUpSettings adds 1 to turn the
            // index back into the day.
            for (int i = 1; i < 29; i++)
            {
                ComboBoxItem ci = new ComboBoxItem();
                ci.SetResourceReference(System.Windows.FrameworkElement.StyleProperty, "NoirMouseComboBoxItem");
                ci.Content = i.ToString();
                if (sDay == i.ToString())
                {
                    ci.IsSelected = true;
                }
                cbxDaysTuneup.Items.Add(ci);
            }

            //load hours
            string sTimes = SFSettings.getResourceTranslation("TIME_Ranges");
            char[] cDelim2 = { ',' };
            string[] sTimesList = sTimes.Split(cDelim2);
            int j = 0;
            string sGetHour = SFSettings.getTuneUpTime();
            foreach (string sTime in sTimesList)
            {
                ComboBoxItem ci = new ComboBoxItem();
                ci.Content = sTime;
                if (sGetHour == j.ToString())
                {
                    ci.IsSelected = true;
                }
                ci.SetResourceReference(System.Windows.FrameworkElement.StyleProperty, "NoirMouseComboBoxItem");
                cbxHoursTuneup.Items.Add(ci);
                j++;
            }
        }

        /// <summary>
        /// Runs when the page is shown: sets up the back button, then loads all three tabs.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // A non-empty LoadTopLevel property means the page was opened as a top-level page. The
            // back entry is dropped and the back panel hidden, and the property is cleared so this
            // happens only once.
            if (!string.IsNullOrEmpty((string)Application.Current.Properties["LoadTopLevel"]))
            {
                NavigationService.RemoveBackEntry();
                spBack.Visibility = Visibility.Hidden;
                Application.Current.Properties["LoadTopLevel"] = null;
            }
            else
            {
                if (NavigationService.CanGoBack)
                {
                    spBack.Visibility = Visibility.Visible;
                }
                else
                {
                    spBack.Visibility = Visibility.Collapsed;
                }
            }

            //load translation
            btnSettings.Content = SFSettings.getResourceTranslation("COMMON_Settings");
            // Records the starting tab before loading, so the first tab switch knows which tab to
            // save or reload.
            iTabIndex = tabSettings.SelectedIndex;
            loadAnalysisSettings();
            loadTuneUPSettings();
            loadGenSettings();
            // Clears the change flag that the loaders themselves set while filling and checking
            // controls.
            bHasChanged = false;
            this.Unloaded += new RoutedEventHandler(Settings_Unloaded);
        }

        /// <summary>
        /// Gives a final chance to save when the page goes away. Only the currently selected tab is
        /// saved or reloaded, matching btnNext_Click.
        /// </summary>
        private void Settings_Unloaded(object sender, RoutedEventArgs e)
        {
            if (bHasChanged)
            {
                DialogWindows.SaveConfirm dlg = new DialogWindows.SaveConfirm();
                // ShowDialog returns a nullable bool; true means save, and anything else reloads
                // the tab's stored values.
                if (dlg.ShowDialog().Value)
                {
                    if (tabSettings.SelectedIndex == 0)
                    {
                        saveHealthSettings();
                    }
                    else if (tabSettings.SelectedIndex == 1)
                    {
                        saveTuneUpSettings();
                    }
                    else
                    {
                        saveGeneralSettings();
                    }
                }
                else
                {
                    if (tabSettings.SelectedIndex == 0)
                    {
                        loadAnalysisSettings();
                    }
                    else if (tabSettings.SelectedIndex == 1)
                    {
                        loadTuneUPSettings();
                    }
                    else
                    {
                        loadGenSettings();
                    }
                }

                bHasChanged = false;
            }
        }


        /// <summary>
        /// Automatic is the only install mode that allows the recommended option, so it is
        /// re-enabled here as long as the Automatic button itself is enabled.
        /// </summary>
        private void rbAuto_Checked(object sender, RoutedEventArgs e)
        {
            bHasChanged = true;
            btnNext.IsEnabled = true;
            if (rbAuto.IsEnabled)
            {
                cbRecommended.IsEnabled = true;
            }
            if (cbRecommended.IsChecked == true && rbAuto.IsChecked == false)
            {
                rbAuto.IsChecked = true;
            }
        }

        /// <summary>
        /// Leaving Automatic clears and disables the recommended box, so mode "3" can only be saved
        /// together with Automatic.
        /// </summary>
        private void rbAuto_Unchecked(object sender, RoutedEventArgs e)
        {
            bHasChanged = true;
            btnNext.IsEnabled = true;
            cbRecommended.IsChecked = false;
            cbRecommended.IsEnabled = false;
        }

        /// <summary>
        /// Writes the general tab: data sending through the library, then the desktop and warranty
        /// options through csSettings. The next button is disabled until another change.
        /// </summary>
        private void saveGeneralSettings()
        {
            api.setHCSendData(rbCEIYes.IsChecked.Value);
            SFSettings.GenSettingDesktop = cbxDesktop.IsChecked.Value;
            this.SFSettings.setWarrantyOptin(rbWarYes.IsChecked.Value);
            btnNext.IsEnabled = false;
        }


        /// <summary>
        /// Converts the analysis controls back into stored values, then creates or deletes the
        /// scheduled task to match.
        /// </summary>
        private void saveHealthSettings()
        {
            string sFrequency = "Daily";

            if (cbxFrequency.SelectedIndex == 0)
            {
                sFrequency = "Daily";
            }
            else if (cbxFrequency.SelectedIndex == 1)
            {
                // For every N days the stored value is the option string held in the selected day
                // item's Tag, which loadAnalysisSettings matches again on the next load.
                ComboBoxItem ciDays = (ComboBoxItem)(cbxDays.SelectedItem);
                sFrequency = (string)ciDays.Tag;
            }
            else
            {
                sFrequency = "Never";
            }

            api.setHCFrequency(sFrequency);
            api.setHCTime(cbxHoursWeekly.SelectedIndex.ToString());
            
            // Radio buttons map back to codes "2", "3", "1" and "0", as read in
            // loadAnalysisSettings; with none checked an empty string is stored.
            string sAutoInstall="2";
            if(rbAuto.IsChecked == true) 
            {
                sAutoInstall= "2";
                if (cbRecommended.IsChecked == true)
                {
                    sAutoInstall = "3";
                }
             }
            else if (rbChoose.IsChecked == true) 
            {
                sAutoInstall = "1";
             }
            else if (rbNever.IsChecked == true) 
            {
                sAutoInstall = "0";
             }else
            {
                sAutoInstall="";
            }
            api.setSFAutoInstall(sAutoInstall);

		    //health analysis scheduled task
		    Scheduler analysisScheduler = new Scheduler();
		    // "Never" removes the scheduled task; any other frequency creates or updates it for
		    // the current user under the same task name.
		    if (sFrequency == "Never")
		    {
		        analysisScheduler.deleteTask("PC Health Analysis");
		    }
		    else
		    {
                analysisScheduler.setAnalysisScheduledTask(Environment.UserName, "PC Health Analysis", SFSettings.getResourceTranslation("PC Health Analysis"));
		    }
            btnNext.IsEnabled = false;
        }
        /// <summary>
        /// Saves the tune-up tab. Each child of spTuneUp is cast to CheckBox, which holds because
        /// loadTuneUPSettings adds only check boxes there.
        /// </summary>
        private void saveTuneUpSettings()
        {
            CheckBox cbTask;
            string sCheckedTasks = "";

            foreach (UIElement ui in spTuneUp.Children)
            {
                cbTask = (CheckBox)ui;
                if (cbTask.IsChecked == true)
                {
                    string sListName = (string)cbTask.Tag;
                    sCheckedTasks = sCheckedTasks + sListName + ",";

                }
            }

            // Drops the trailing comma: tags A and B checked give "A,B", and no boxes checked
            // stores an empty string, which the next load treats as a first run.
            if (!string.IsNullOrEmpty(sCheckedTasks))
            {
                sCheckedTasks = sCheckedTasks.Remove(sCheckedTasks.Length - 1, 1);
            }
            SFSettings.TuneupSettingTasks = sCheckedTasks;

            //frequency save settings
            ComboBoxItem ciFrequency = (ComboBoxItem)cbxFrequencyTuneup.SelectedItem;
            string sFrequency = (string)ciFrequency.Tag;  

            // Stores the frequency code, the hour index, and the day as index + 1: index 4 is
            // saved as "5".
            api.setSFTuneUpSchedule(sFrequency, cbxHoursTuneup.SelectedIndex.ToString(), (cbxDaysTuneup.SelectedIndex + 1).ToString());

            Scheduler tuneUpScheduler = new Scheduler();
            // Reads the frequency back through csSettings after the schedule call; "0" is the
            // Never code, and it deletes the task instead of scheduling it.
            if (SFSettings.getTuneUpFrequency() == "0")
            {
                tuneUpScheduler.deleteTask("PC Tuneup");
            }
            else
            {
                tuneUpScheduler.setupTuneUpScheduledTask(Environment.UserName, "PC Tuneup", SFSettings.getResourceTranslation("MAINTAIN_Tuneup_INST"));
            }
            SFSettings.TuneupSettingModified = "Yes";
            btnNext.IsEnabled = false;
        }

        /// <summary>
        /// Selection changes bubble up from combo boxes inside the tabs, so the handler acts only
        /// when the tab index really differs from iTabIndex and no prompt is already being handled.
        /// </summary>
        private void tabSettings_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (iTabIndex != tabSettings.SelectedIndex && !bIsLoading)
            {
                if (bHasChanged)
                {
                    bIsLoading = true;
                    DialogWindows.SaveConfirm dlg = new DialogWindows.SaveConfirm();
                    if (dlg.ShowDialog().Value)
                    {
                        // Uses iTabIndex, the tab being left, so its edits are saved or reverted,
                        // not those of the newly selected tab.
                        if (iTabIndex == 0)
                        {
                            saveHealthSettings();
                        }
                        else if (iTabIndex == 1)
                        {
                            saveTuneUpSettings();
                        }
                        else
                        {
                            saveGeneralSettings();
                        }
                    }
                    else
                    {
                        if (iTabIndex == 0)
                        {
                            loadAnalysisSettings();
                        }
                        else if (iTabIndex == 1)
                        {
                            loadTuneUPSettings();
                        }
                        else
                        {
                           loadGenSettings();
                        }
                    }
                    bHasChanged = false;
                    bIsLoading = false;
                }
                // Updated even when nothing changed, so later prompts refer to the tab the user is
                // now on.
                iTabIndex = tabSettings.SelectedIndex;
            }
        }



        /// <summary>
        /// Shows the warranty product information dialog modally; the settings page waits until it
        /// closes.
        /// </summary>
        private void hypWarProdIinfo_Click(object sender, RoutedEventArgs e)
        {
            //open page to show Warranty related product info
            DialogWindows.WarrantyProdInfo dlg = new DialogWindows.WarrantyProdInfo(false);
            dlg.ShowDialog();
            
        }

        //hack to add the normal check action to the checkbox.  WPF and combobox html bug - user cannot check yet.
        private void cbRecommended_Click(object sender, RoutedEventArgs e)
        {
            // Checking the recommended option also selects Automatic, which rbAuto_Checked
            // requires for that option to stay enabled.
            rbAuto.IsChecked = true;
        }

    }
}
