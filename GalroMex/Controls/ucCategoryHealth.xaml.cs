/*
 * Lists the health-check results for one support category, taken from the shared dataset kept in
 * Application.Current.Properties["ds"] and loaded on demand when that entry is absent. Each
 * constructor runs loadActions, which copies the results table, filters the copy to the category
 * and calls UpdateRows to add severity images and sort keys. The list shows only the copy, so
 * filtering and sorting stay off the shared table. Button handlers read a result GUID from the
 * button's Tag. Ignoring a result or viewing a tip reloads the rows through reloadRows, and
 * repairing marks the row in the shared dataset before navigating to the apply page.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using HP.ActiveSupportLibrary.Issues;
using GalroMex.Data;

namespace GalroMex.Controls
{
    /// <summary>
    /// Interaction logic for ucCategoryHealth.xaml
    /// </summary>
    public partial class ucCategoryHealth : UserControl
    {
        private GalroMex.Data.dsActiveCheckRes.AC_ResultsDataTable dtCat;
        private SupportCategories supptCategory;
        private dsActiveCheckRes ds;
        private bool bIsGetAssist = false;
        /// <summary>
        /// Set by loadActions: true only when the category had at least one row. reloadRows leaves
        /// it as it was.
        /// </summary>
        internal bool bHasActions = false;

        /// <summary>
        /// Used by btnSymptom_Click to save an ignored issue and to log the tip.
        /// </summary>
        private HP.ActiveSupportLibrary.ActiveSupportLibrary api = new HP.ActiveSupportLibrary.ActiveSupportLibrary();

        private System.Windows.Controls.StackPanel spParent;

        public ucCategoryHealth(SupportCategories sc)
        {
            supptCategory = sc;
            InitializeComponent();
            loadActions();
        }
        public ucCategoryHealth(SupportCategories sc, bool fromRA)
        {
            supptCategory = sc;
            InitializeComponent();
            bIsGetAssist = fromRA;
            loadActions();
        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }


        private void loadActions()
        {
            bHasActions = false;
            lvActions.Visibility = System.Windows.Visibility.Collapsed;
            lvActions.DataContext = null;
            string catName= supptCategory.ToString();
            // The cast throws if the property holds anything other than a dsActiveCheckRes. A null
            // value takes the else branch.
            ds = (dsActiveCheckRes)Application.Current.Properties["ds"];
            if (ds != null)
            {
                // Copy gives the control its own table, so the row filter, the sort and the image
                // and sort columns written by UpdateRows stay out of the shared AC_Results.
                dtCat = (GalroMex.Data.dsActiveCheckRes.AC_ResultsDataTable)ds.AC_Results.Copy();
                // The filter uses the enum's ToString text, which must match the Category column
                // exactly.
                dtCat.DefaultView.RowFilter  = "Category='" + catName + "'";
            }
            else
            {
                // A dataset built here is stored back only when UpdateRows runs, which happens
                // only when the category has rows.
                ds = new dsActiveCheckRes();
                ds.loadAcData("", false);
                dtCat = (GalroMex.Data.dsActiveCheckRes.AC_ResultsDataTable)ds.AC_Results.Copy();
                dtCat.DefaultView.RowFilter = "Category='" + catName + "'";
            }

            if (dtCat.DefaultView.Count > 0 && catName == supptCategory.ToString())
            {
                svrActions.MaxHeight = 160;
                svrActions.MinHeight = 40;
                UpdateRows("");


                lvActions.ItemsSource = dtCat;
                lvActions.Visibility = System.Windows.Visibility.Visible;
                this.Visibility = System.Windows.Visibility.Visible;
                bHasActions = true;

            }
            else
            {
                this.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Fills SeverityImage and SortOrder on every row of the copy, then sorts the view by
        /// SortOrder. Critical rows come first, then recommended, then the rest, and within each
        /// group rows with an AutoSolution come before those without. For example, a Recommended
        /// row with an AutoSolution gets "ba", which sorts after every critical row but before a
        /// Recommended row without one ("bb").
        /// </summary>
        private void UpdateRows(string fixGuid)
        {
            try
            {
                foreach (DataRow dr in dtCat.Rows)
                {
                    if ((string)dr["Severity"] == "Critical")
                    {
                        dr["SeverityImage"] = "/Resources/Shared/CriticalSmall.png";
                        dr["SortOrder"] = "ab";
                        // The "ab" just set is replaced by "aa" when an automatic solution exists.
                        if ((string)dr["AutoSolution"] != "")
                            dr["SortOrder"] = "aa";
                    }
                    else if ((string)dr["Severity"] == "Recommended")
                    {
                        dr["SeverityImage"] = "/Resources/Shared/recommendedyellow.png";
                        if ((string)dr["AutoSolution"] != "")  dr["SortOrder"] = "ba";

                        else if ((string)dr["AutoSolution"] == "")  dr["SortOrder"] = "bb";
                    }
                    else
                    {
                        dr["SeverityImage"] = "/Resources/Shared/bookGreen.png";
                        if ((string)dr["AutoSolution"] != "")  dr["SortOrder"] = "ca";

                        else if ((string)dr["AutoSolution"] == "")  dr["SortOrder"] = "cc";
                    }
                         
                    // When a GUID is given, every row of the shared AC_Results gets CheckForFix,
                    // set true only for that GUID, and the matching row in the copy is also set
                    // true.
                    if (fixGuid != "")
                    {
                        foreach (DataRow drGuid in ds.AC_Results.Rows)
                        {
                            if ((string)drGuid["GUID"] == fixGuid) drGuid["CheckForFix"] = true;
                            else drGuid["CheckForFix"] = false;

                        }


                        if (fixGuid == (string)dr["GUID"])
                        {
                            dr["CheckForFix"] = true;
                        }
                    }

                }
                dtCat.DefaultView.Sort = "SortOrder Asc";
                // Publishing ds here keeps the CheckForFix marks visible to any code that reads
                // the "ds" property.
                Application.Current.Properties["ds"] = ds;
            }
            catch (Exception ex)
            {
                // Any exception, such as a failed string cast on Severity or AutoSolution, is
                // passed on to the caller.
                throw ex;
            }
        }
        /// <summary>
        /// Refreshes the shared dataset through loadAcData and rebuilds the filtered copy. If rows
        /// remain, it rebinds the list. Otherwise it collapses the control and restyles the header
        /// of the selected troubleshooting tab with the bodyLabel resource.
        /// </summary>
        private void reloadRows()
        {
            ds.loadAcData("", false);
            dtCat = (GalroMex.Data.dsActiveCheckRes.AC_ResultsDataTable)ds.AC_Results.Copy();
            dtCat.DefaultView.RowFilter = "Category='" + supptCategory.ToString() + "'";

            if (dtCat != null && dtCat.DefaultView.Count > 0)
            {
                lvActions.DataContext = null;
                UpdateRows("");
                lvActions.ItemsSource = dtCat;
                this.Visibility = System.Windows.Visibility.Visible;

            }
            else
            {
                this.Visibility = System.Windows.Visibility.Collapsed;
                lvActions.Visibility = System.Windows.Visibility.Collapsed;
                svrActions.Visibility = System.Windows.Visibility.Collapsed;
                try
                {
                    BelneVel main = (BelneVel)Application.Current.MainWindow;
                    Page p = (Page)main.cfMainFrame.Content;
                    // The current page is matched by type name, and any other page is cast to the
                    // Assist Troubleshoot page. A failed cast in either branch is swallowed by the
                    // empty catch.
                    if (p.GetType().Name == "TroubleshootCategory")
                    {
                        GalroMex.Pages.TroubleshootCategory tc = (GalroMex.Pages.TroubleshootCategory)p;
                        // The first child of spCategories must be the ucTroubleshoot whose
                        // selected tab header is a Label.
                        ucTroubleshoot ucTs = (ucTroubleshoot)tc.spCategories.Children[0];
                        TabItem ti = ((TabItem)ucTs.tabTrouble.SelectedItem);
                        Label lbl = (Label)ti.Header;
                        lbl.Visibility = Visibility.Hidden;

                        lbl.SetResourceReference(Label.StyleProperty, "bodyLabel");
                        lbl.Visibility = Visibility.Visible;    
                    }
                    else
                    {
                        GalroMex.Pages.Assist.Troubleshoot tc = (GalroMex.Pages.Assist.Troubleshoot)p;
                        ucTroubleshoot ucTs = (ucTroubleshoot)tc.spCategories.Children[0];
                        TabItem ti = ((TabItem)ucTs.tabTrouble.SelectedItem);
                        Label lbl = (Label)ti.Header;
                        lbl.Visibility = Visibility.Hidden;

                        lbl.SetResourceReference(Label.StyleProperty, "bodyLabel");
                        lbl.Visibility = Visibility.Visible;
                    }


                }
                catch
                {
                }
            }
        }
        private void btnIgnore_Click(object sender, RoutedEventArgs e)
        {
            Button b = (Button)sender;
            // Each action button carries its result's GUID in Tag.
            string guid = (string)b.Tag;
            GalroMex.DialogWindows.ConfirmIgnore confirmIgnore = new DialogWindows.ConfirmIgnore(guid);
            confirmIgnore.ShowDialog();
            // The rows are reloaded whatever the dialog returns.
            reloadRows();
        }
        private void btnRepair_Click(object sender, RoutedEventArgs e)
        {
            // PromptFeedback is set to "false" only while a session object is stored.
            if (Application.Current.Properties["HPSF_Session"] != null)
            {
                Application.Current.Properties["PromptFeedback"] = "false";  
            }
            Button b = (Button)sender;
            string guid = (string)b.Tag;
            // Marks the chosen GUID in the shared dataset and republishes it before the navigation
            // starts.
            UpdateRows(guid);
            GalroMex.BelneVel main = (GalroMex.BelneVel)Application.Current.MainWindow;
            main.cfMainFrame.Navigate(new GalroMex.Pages.MaintainApply(false));

        }
        private void btnSymptom_Click(object sender, RoutedEventArgs e)
        {
            Button b = (Button)sender;
            string guid = (string)b.Tag;
            // The GUID must match a row in the filtered copy, or the [0] index throws.
            DataRow[] AC_Results = dtCat.Select("GUID='" + guid + "'");
            string url = (string)AC_Results[0]["AP_InfoUrl"];
            // The marker value _UPDATE_ in AP_InfoUrl selects the update-details dialog instead of
            // the help path.
            if (url == "_UPDATE_")
            {
                GalroMex.DialogWindows.UpdateDetails ud = new GalroMex.DialogWindows.UpdateDetails((string)AC_Results[0]["Symptom"], (string)AC_Results[0]["Description"]);
                Nullable<bool> rtn = ud.ShowDialog();
            }
            else
            {
                GalroMex.DialogWindows.HelpUpdaterProgress hupForm = new DialogWindows.HelpUpdaterProgress("mshelp://oem/?id=" + url);
                // A result with no AutoSolution is treated as a tip. Viewing it saves it as
                // ignored with a date 150 years from today, logs it as a Tip solution and reloads
                // the rows. Any failure in these steps is ignored.
                if (string.IsNullOrEmpty((string)AC_Results[0]["AutoSolution"]))
                {
                    try
                    {
                        System.Globalization.DateTimeFormatInfo english
                          = new System.Globalization.CultureInfo("en-US").DateTimeFormat;
                        DateTime _calcDate = DateTime.Now;
                        // Builds today's date at midnight from the Gregorian parts of
                        // DateTime.Now.
                        DateTime bkDate = new DateTime(_calcDate.Year, _calcDate.Month, _calcDate.Day, english.Calendar);
                        bkDate = bkDate.AddYears(150);
                        // Formatted as month/day/year without zero padding, whatever the current
                        // culture. The log call below uses the current culture's short date
                        // pattern instead.
                        string bkDateStr = bkDate.Month.ToString() + "/" + bkDate.Day.ToString() + "/" + bkDate.Year.ToString();
                        api.saveIgnoredIssue(guid, bkDateStr);
                        api.addHCSolutionToLog(guid, _calcDate.ToString("d"), "", "0", "Tip", (string)AC_Results[0]["Symptom"]);
                        reloadRows();
                    }
                    catch
                    {

                    }
                }
            }
        }    
           
          }
        }
