/*
 * Backs a maintenance page with two lists: actions that carry a postponement value, taken from the
 * support library's result data, and completed solutions and updates read from XML logs under the
 * common application data folder. Page_Loaded translates the tab labels, then calls loadActions,
 * which copies and filters the results, prunes and relabels them in removeFailedRows, and assigns
 * icons and sort keys in UpdateRows before resizeActions sizes the list. It then fills dtCom
 * through loadApplied, trying the history folder first. Row buttons carry an issue GUID in their
 * Tag, which btnIgnore_Click and btnSymptom_Click use to act on one issue.
 */
using System.Windows;
using GalroMex.Data;
using GalroMex.DialogWindows;
using System.Data;
using System;
using GalroMex.Controls;
using HP.ActiveSupportLibrary;
using System.IO;
using System.Xml;
using GalroMex.Pages;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Media;

namespace GalroMex.Pages
{
/// <summary>
/// Interaction logic for MaintainHistory.xaml
/// </summary>
	public partial class MaintainHistory : System.Windows.Controls.Page
	{
        /// <summary>
        /// Count of result rows with a non-empty Persistance, taken in loadActions; resizeActions
        /// allows 37 units of height per row.
        /// </summary>
        private int iRows;
        /// <summary>
        /// Set by UpdateRows and cleared by resizeActions, so the results list is sized once per
        /// reload.
        /// </summary>
        private bool bNeedsSizeUpdate;
        /// <summary>
        /// Copy of the loaded action results that feeds lvActions and that btnSymptom_Click
        /// searches by GUID.
        /// </summary>
        private DataTable dtResults;
        /// <summary>
        /// Rows for the completed list, created empty in Page_Loaded and filled by loadApplied.
        /// </summary>
        private dsActiveCheckRes.AC_ResultsDataTable dtCom;

        private csSettings SFSettings = new csSettings();

		public MaintainHistory()
		{
			this.InitializeComponent();

            // Insert code required on object creation below this point.
            if (SFSettings.isBidirectionalLanguage())
            {
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                btnBack.LayoutTransform = new RotateTransform(180);
            }

		}

        /// <summary>
        /// Each tab button navigates to a new page instance, so that page starts from a fresh load.
        /// </summary>
        private void btnActions_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.Navigate(new MaintainActions());
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.GoBack();
        }

        private void btnIgnore_Click(object sender, RoutedEventArgs e)
        {
            Button btnPush = (Button)sender;

            string sGuid = (string)btnPush.Tag;

            // The sender's Tag holds the issue GUID, which the dialog receives along with the
            // flag.
            ConfirmIgnore ignoreWindow = new ConfirmIgnore(sGuid, true);
            ignoreWindow.ShowDialog();

            // A dialog closed without setting a result leaves DialogResult null, which is not true.
            if (ignoreWindow.DialogResult == true)
            {
                ActiveSupportLibrary AsuLib = new ActiveSupportLibrary();
                AsuLib.removeIgnoredIssue(sGuid);
            }
            // Runs whether or not the dialog was confirmed, so the list is rebuilt from the
            // library's current data either way.
            loadActions();
        }

        /// <summary>
        /// Turns each child of the root element of two XML logs into a completed-list row in dtCom
        /// and returns true if either file added at least one row. With bUseHistory both paths
        /// point into the History subfolder. A missing file is skipped, but each child must have
        /// TITLE, START and RETURNCODE elements and a GUID attribute, or the lookup yields null and
        /// the access throws.
        /// </summary>
        private bool loadApplied(bool bUseHistory)
        {
            String commonAppDataFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
            String softpaqFolder = commonAppDataFolder + @"\ExampleVendor\Support Framework\";
            bool bAdded = false;

            string solutionsPath = softpaqFolder + "hc_solutions.xml";
            if (bUseHistory)
            {
                solutionsPath = softpaqFolder + @"History\hc_solutions.xml";
            }

            if (File.Exists(solutionsPath))
            {
                XmlDocument solutionsDoc = new XmlDocument();
                solutionsDoc.Load(solutionsPath);

                int iSolutions = solutionsDoc.DocumentElement.ChildNodes.Count;

                for (int i = 0; i < iSolutions; i++)
                {
                    dsActiveCheckRes.AC_ResultsRow newRow = dtCom.NewAC_ResultsRow();

                    string sTitle = solutionsDoc.DocumentElement.ChildNodes[i].SelectSingleNode("TITLE").InnerText;
                    string sStart = solutionsDoc.DocumentElement.ChildNodes[i].SelectSingleNode("START").InnerText;
                    string sReturnCode = solutionsDoc.DocumentElement.ChildNodes[i].SelectSingleNode("RETURNCODE").InnerText;
                    string sGuid = solutionsDoc.DocumentElement.ChildNodes[i].Attributes["GUID"].Value;

                    newRow.Symptom = sTitle;
                    // A START value DateTime.Parse cannot read leaves Persistance and the sort key
                    // unset, and the row is still added.
                    try
                    {
                        newRow.Persistance = SFSettings.getLocalizedDate(DateTime.Parse(sStart));
                        // The "s" pattern writes yyyy-MM-ddTHH:mm:ss, whose text order matches
                        // time order, so the descending sort in Page_Loaded is chronological.
                        newRow["SortOrder"] = DateTime.Parse(sStart).ToString("s");
                    }
                    catch
                    {
                    }
                    // For entries in the solutions log only a return code of exactly "0" counts as
                    // success; any other text gets the failure icon.
                    if (sReturnCode == "0")
                    {
                        newRow.SeverityImage = "/Resources/Shared/greenCheck.png";
                    }
                    else
                    {
                        newRow.SeverityImage = "/Resources/Shared/Fail.png";
                    }
                    newRow.GUID = sGuid;

                    dtCom.Rows.Add(newRow);
                    bAdded = true;
                }
            }

            // The variable name aside, this second log has its own success code,
            // "SuccessNoReboot", checked below.
            string solutionsHistoryPath = softpaqFolder + "hc_softpaqs.xml";
            if (bUseHistory)
            {
                solutionsHistoryPath = softpaqFolder + @"History\hc_softpaqs.xml";
            }

            if (File.Exists(solutionsHistoryPath))
            {
                XmlDocument solutionsHistoryDoc = new XmlDocument();
                solutionsHistoryDoc.Load(solutionsHistoryPath);

                int iSolutions = solutionsHistoryDoc.DocumentElement.ChildNodes.Count;

                for (int i = 0; i < iSolutions; i++)
                {
                    dsActiveCheckRes.AC_ResultsRow newRow = dtCom.NewAC_ResultsRow();

                    string sTitle = solutionsHistoryDoc.DocumentElement.ChildNodes[i].SelectSingleNode("TITLE").InnerText;
                    string sStart = solutionsHistoryDoc.DocumentElement.ChildNodes[i].SelectSingleNode("START").InnerText;
                    string sReturnCode = solutionsHistoryDoc.DocumentElement.ChildNodes[i].SelectSingleNode("RETURNCODE").InnerText;
                    string sGuid = solutionsHistoryDoc.DocumentElement.ChildNodes[i].Attributes["GUID"].Value;

                    newRow.Symptom = sTitle;
                    // As in the solutions loop, a bad START leaves the date unset.
                    try
                    {
                        newRow.Persistance = SFSettings.getLocalizedDate(DateTime.Parse(sStart));
                        newRow["SortOrder"] = DateTime.Parse(sStart).ToString("s");
                    }
                    catch
                    {
                    }
                    if (sReturnCode == "SuccessNoReboot")
                    {
                        newRow.SeverityImage = "/Resources/Shared/greenCheck.png";
                    }
                    else
                    {
                        newRow.SeverityImage = "/Resources/Shared/Fail.png";
                    }
                    newRow.GUID = sGuid;

                    dtCom.Rows.Add(newRow);
                    bAdded = true;
                }
            }

            return bAdded;
        }

        /// <summary>
        /// Looks up the clicked issue in dtResults and either shows its update details or passes
        /// its help id on for display.
        /// </summary>
        private void btnSymptom_Click(object sender, RoutedEventArgs e)
        {
            Button btnPush = (Button)sender;

            string sGuid = (string)btnPush.Tag;
            // Doubling single quotes keeps the GUID a single literal in the filter expression; a
            // GUID of a'b becomes 'a''b'.
            DataRow[] rows = dtResults.Select( "GUID='" + (sGuid ?? "").Replace("'", "''") + "'");
            string sHelpURL = (string)rows[0]["AP_InfoUrl"];

            // The literal "_UPDATE_" in AP_InfoUrl marks an update entry, whose title and
            // description go to UpdateDetails instead of the help viewer.
            if (sHelpURL == "_UPDATE_")
            {
                UpdateDetails updateDetailsDlg = new UpdateDetails((string)rows[0]["Symptom"], (string)rows[0]["Description"]);
                updateDetailsDlg.ShowDialog();
            }
            else
            {
                HelpUpdaterProgress silentUpdater = new HelpUpdaterProgress("mshelp://oem/?id=" + sHelpURL);
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            btnActions.Content = SFSettings.getResourceTranslation("MAINTAIN_Actions");
            btnHistory.Content = SFSettings.getResourceTranslation("MAINTAIN_History");
            btnTuneUp.Content = SFSettings.getResourceTranslation("MAINTAIN_Tuneup");

            // The title and instruction texts are kept 10 units narrower than their panel.
            this.txtTitle.Width = this.spIntroText.Width - 10;
            this.txtInstruction.Width = this.spIntroText.Width - 10;

            // The completed list starts hidden behind the "none completed" text and is shown only
            // once loadApplied adds rows.
            svrCompleted.Visibility = System.Windows.Visibility.Collapsed;
            txnNoneCompleted.Visibility = System.Windows.Visibility.Visible;

            dtCom = new dsActiveCheckRes.AC_ResultsDataTable();
            loadActions();
            
            // Because || short-circuits, loadApplied(false) runs only when the history logs add no
            // rows, so the list never mixes both sets.
            if(loadApplied(true) == true || loadApplied(false) == true)
            {
                // SortOrder holds each START as a sortable date, so the newest comes first.
                dtCom.DefaultView.Sort = "SortOrder Desc";
                this.lvCompleted.ItemsSource = dtCom.DefaultView;
                txnNoneCompleted.Visibility = System.Windows.Visibility.Collapsed;
                svrCompleted.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Rebuilds the postponed-action list from a fresh load of the result data; it runs on page
        /// load and after each ignore dialog.
        /// </summary>
        private void loadActions()
        {
            this.lvActions.DataContext = null;
            dsActiveCheckRes dsData = new dsActiveCheckRes();
            dsData.loadAcData("", true);
            // A copied table lets rows be deleted and relabelled here without touching dsData.
            dtResults = dsData.AC_Results.Copy();
            // The view shows only rows with a postponement value, which is what makes an action
            // appear in this list.
            dtResults.DefaultView.RowFilter = "Persistance <> ''";

            iRows = dtResults.Select("Persistance <> ''").Length;
            if (iRows > 0)
            {
                removeFailedRows();
                UpdateRows();
            }
            else
            {
                this.txnNonePostponed.Visibility = System.Windows.Visibility.Visible;
                this.svrResults.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// First deletes rows whose postponement date lies more than 100 years after today, except
        /// those with Severity "RecommendedInfo", then replaces any date more than 10 years ahead
        /// with the translated "forever" text. A date 150 years out is deleted, 20 years out reads
        /// "forever", and 5 years out stays a date. Dates are parsed as en-US text, so Persistance
        /// must be stored in that form.
        /// </summary>
        private void removeFailedRows()
        {
            DateTime myDateTime;

            myDateTime = DateTime.Today.AddYears(100);

            // Walking backwards means a row removed by Delete does not shift the index of any row
            // still to be visited.
            for (int i = dtResults.Rows.Count - 1; i >= 0; i--)
            {
                if (!string.IsNullOrEmpty((string)dtResults.Rows[i]["Persistance"]))
                {
                    if (DateTime.Parse((string)dtResults.Rows[i]["Persistance"],
                                new CultureInfo("en-US")) > myDateTime)
                    {
                        if ((string)dtResults.Rows[i]["Severity"] != "RecommendedInfo")
                        {
                            dtResults.Rows[i].Delete();
                        }
                    }
                }
            }

            myDateTime = DateTime.Today.AddYears(10);

            for (int i = 0; i < dtResults.Rows.Count; i++)
            {
                if (!string.IsNullOrEmpty((string)dtResults.Rows[i]["Persistance"]))
                {
                    if (DateTime.Parse((string)dtResults.Rows[i]["Persistance"],
                            new CultureInfo("en-US")) > myDateTime)
                    {
                        dtResults.Rows[i]["Persistance"] =
                                SFSettings.getResourceTranslation("MAINTAIN_forever");
                    }
                }
            }
        }

        /// <summary>
        /// Sets the results scroller's height to the larger of 55% of h and 37 per counted row; h
        /// of 0 means use brdResults' current height. With h 600 and 12 rows, 330 against 444 gives
        /// 444; with 5 rows, 185 loses to 330. The initial 45 is always overwritten.
        /// </summary>
        private void resizeActions(double h)
        {
            if (bNeedsSizeUpdate)
            {
                if (h == 0)
                {
                    h = this.brdResults.ActualHeight;
                }

                double dRows = h * 0.55;
                double dContents = iRows * 37;

                double dHeight = 45;
                if (dContents < dRows)
                {
                    dHeight = dRows;
                }
                else
                {
                    dHeight = dContents;
                }
                this.svrResults.Height = dHeight;
                svrResults.MinHeight = 38;
                bNeedsSizeUpdate = false;
            }
        }

        /// <summary>
        /// Gives each row an icon and a two-letter sort key: critical rows first ("aa" with an
        /// AutoSolution, "ab" without), then recommended ("ba", "bb"), then all other severities
        /// ("ca", "cc"). Within each group, rows that have an AutoSolution sort ahead, and the
        /// ascending view sort applies this order before the view is bound.
        /// </summary>
        private void UpdateRows()
        {
            try
            {
                foreach (DataRow row in dtResults.Rows)
                {
                    if ((string)row["Severity"] == "Critical")
                    {
                        row["SeverityImage"] = "/Resources/Shared/CriticalSmall.png";
                        row["SortOrder"] = "ab";
                        if ((string)row["AutoSolution"] != "")
                        {
                            row["SortOrder"] = "aa";
                        }
                    }
                    else if ((string)row["Severity"] == "Recommended")
                    {
                        row["SeverityImage"] = "/Resources/Shared/recommendedyellow.png";
                        if ((string)row["AutoSolution"] != "")
                        {
                            row["SortOrder"] = "ba";
                        }
                        else if ((string)row["AutoSolution"] == "")
                        {
                            row["SortOrder"] = "bb";
                        }
                    }
                    else
                    {
                        row["SeverityImage"] = "/Resources/Shared/bookGreen.png";
                        if ((string)row["AutoSolution"] != "")
                        {
                            row["SortOrder"] = "ca";
                        }
                        else if ((string)row["AutoSolution"] == "")
                        {
                            row["SortOrder"] = "cc";
                        }
                    }
                }
                dtResults.DefaultView.Sort = "SortOrder Asc";

                this.lvActions.ItemsSource = dtResults.DefaultView;
                // Raising the flag just before the call makes resizeActions run now, measuring the
                // border's current height.
                bNeedsSizeUpdate = true;
                resizeActions(0);
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        private void btnTuneUp_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.Navigate(new MaintainTuneup());
        }
	}
}
