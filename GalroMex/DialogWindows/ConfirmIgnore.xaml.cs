/*
 * Shows a dialog that asks how long to ignore one issue, identified by a GUID. It then records
 * that choice in two places: the settings store and the shared session stored in the application
 * properties. The OK button is the only path that saves, through saveRemindOptions and then
 * saveSessionInfo; the other buttons just close the dialog. The two-argument constructor marks the
 * dialog as opened from history. In that mode the last option means restore, which is reported to
 * the caller through DialogResult instead of being saved.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GalroMex.Data;
using HP.ActiveSupportLibrary.Issues;
using static HP.ActiveSupportLibrary.Issues.FixableIssues;

namespace GalroMex.DialogWindows
{
    /// <summary>
    /// Interaction logic for ConfirmIgnore.xaml
    /// </summary>
    public partial class ConfirmIgnore : Window
    {
        #region PublicVariables
        /// <summary>
        /// Settings helper for this window; it supplies the right-to-left check, the translated
        /// option labels and the store that saveIgnoredIssue writes to.
        /// </summary>
        csSettings SFSettings = new csSettings();
        /// <summary>
        /// Assigned only inside saveSessionInfo, either to the session already stored under
        /// "HPSF_Session" or to a new one.
        /// </summary>
        HPSFSession SFSession;
        String _strGuid;
        /// <summary>
        /// Stays false unless the two-argument constructor sets it; it changes what the last radio
        /// option means in saveRemindOptions.
        /// </summary>
        bool bIsFromHistory = false;
        #endregion

        /// <summary>
        /// Opens the ignore dialog for a normal issue: the last option is labelled as forever and
        /// none of the radio buttons is checked here.
        /// </summary>
        public ConfirmIgnore(string sGuid)
        {
            this.InitializeComponent();
            if (SFSettings.isBidirectionalLanguage())
            {
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }
            _strGuid = sGuid;
            rbOneWeek.Content = SFSettings.getResourceTranslation("MAINTAIN_OneWeek");
            rb3Months.Content = SFSettings.getResourceTranslation("MAINTAIN_ThreeMonths");
            rbNever.Content = SFSettings.getResourceTranslation("MAINTAIN_forever");
            rbOneMonth.Content = SFSettings.getResourceTranslation("MAINTAIN_OneMonth");
            windowControlBarThumb.DragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler(windowControlBarThumb_DragDelta);
        }

        /// <summary>
        /// Opens the dialog for the history list. The last option is labelled remove, or restore
        /// when isHistory is true, and that option is checked by default.
        /// </summary>
        public ConfirmIgnore(string sGuid, bool isHistory)
        {
            this.InitializeComponent();
            if (SFSettings.isBidirectionalLanguage())
            {
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }
            _strGuid = sGuid;
            this.bIsFromHistory = isHistory;
            rbOneWeek.Content = SFSettings.getResourceTranslation("MAINTAIN_OneWeek");
            rb3Months.Content = SFSettings.getResourceTranslation("MAINTAIN_ThreeMonths");
            rbNever.Content = SFSettings.getResourceTranslation("MAINTAIN_History_Remove");
            if (isHistory)
                rbNever.Content = SFSettings.getResourceTranslation("MAINTAIN_History_Restore");

            rbOneMonth.Content = SFSettings.getResourceTranslation("MAINTAIN_OneMonth");
            rbNever.IsChecked = true;
            windowControlBarThumb.DragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler(windowControlBarThumb_DragDelta);
        }

        /// <summary>
        /// With a right-to-left layout the thumb reports horizontal movement mirrored, so the sign
        /// is flipped to keep the window moving with the pointer.
        /// </summary>
        void windowControlBarThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            if (this.FlowDirection == System.Windows.FlowDirection.RightToLeft)
            {
                this.Left -= e.HorizontalChange;
            }
            else
            {
                this.Left += e.HorizontalChange;
            }
            this.Top += e.VerticalChange;
        }

        private void closeWindowButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Saves before closing; any save error has already been shown in a message box by the time
        /// Close runs.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            saveRemindOptions();
            this.Close();
        }

        /// <summary>
        /// Days per option are 7, 30, 90, or 3640 for ignore forever. Choosing that last option
        /// from history saves nothing and only sets DialogResult so the caller can restore the
        /// issue. An error while saving is shown in a message box.
        /// </summary>
        private void saveRemindOptions()
        {
            try
            {
                bool bSaveOptions = true;
                System.DateTime dtNow = DateTime.Now;
                int days = 0;
                // The options are tested in this order, and anything not matched falls to the last
                // branch. If the one-argument constructor left every option unchecked, the choice
                // is therefore treated as the forever option.
                if (rb3Months.IsChecked == true)
                {
                    days = 90;
                }
                else if (rbOneMonth.IsChecked == true)
                {
                    days = 30;
                }
                else if (rbOneWeek.IsChecked == true)
                {
                    days = 7;
                }
                else
                {
                    days = 3640; //ignore forever
                    // From history the last option means restore, so nothing is written and a true
                    // DialogResult is what ShowDialog returns to the caller.
                    if (bIsFromHistory)
                    {
                        bSaveOptions = false;
                        this.DialogResult = true;
                    }
                }

                if (bSaveOptions)
                {
                    // The date is built with the en-US Gregorian calendar and written as
                    // month/day/year without padding; for example, 10 March 2024 plus 30 days gives
                    // "4/9/2024".
                    System.Globalization.CultureInfo cult = new System.Globalization.CultureInfo("en-US");
                    System.Globalization.DateTimeFormatInfo format = cult.DateTimeFormat;
                    // Only the year, month and day are copied, so the time of day is dropped
                    // before the days are added.
                    System.DateTime dt = new System.DateTime(dtNow.Year, dtNow.Month, dtNow.Day, format.Calendar);
                    System.DateTime newDt = new System.DateTime(dtNow.Year, dtNow.Month, dtNow.Day, format.Calendar);
                    newDt = dt.AddDays(days);
                    String sReminderDate = newDt.Month + "/" + newDt.Day + "/" + newDt.Year;

                    // The settings entry is written first. saveSessionInfo swallows its own
                    // errors, so a failure there never undoes or reports against the saved date.
                    SFSettings.saveIgnoredIssue(_strGuid, sReminderDate);
                    saveSessionInfo(_strGuid, days);
                }
            }
            catch (Exception ex)
            {
                // Only errors from reading the options or writing the settings reach this handler.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Copies the issue's row from the results dataset in the application properties into the
        /// shared session, records it as ignored and stores the session back. Any exception is
        /// swallowed here. That includes a missing dataset, no row for the GUID, or a DBNull in a
        /// cast column, and in those cases no action info is added.
        /// </summary>
        private void saveSessionInfo(string sGuid, int iDays)
        {
            try
            {
                if (System.Windows.Application.Current.Properties["HPSF_Session"] != null)
                    SFSession = (HPSFSession)System.Windows.Application.Current.Properties["HPSF_Session"];
                else
                    SFSession = new HPSFSession(HPSFSession.LaunchPoint.SIL_P_Component);
                dsActiveCheckRes ds = (dsActiveCheckRes)System.Windows.Application.Current.Properties["ds"];

                // Single quotes are doubled so the GUID stays one literal in the filter
                // expression; a null GUID becomes an empty string.
                System.Data.DataRow[] drs = ds.AC_Results.Select("GUID='" + (sGuid ?? string.Empty).Replace("'", "''") + "'");

                // The first matching row is used; with no match, indexing throws and the empty
                // catch ends the method.
                String severity = (String)drs[0]["Severity"];

                SFSession.ActionGuid = sGuid;
                // Severity values other than "Critical" and "Recommended", including
                // "RecommendedInfo", map to Info importance.
                if (severity == "Critical")
                    SFSession.ActionImportance = HPSFSession.ActionImportanceEnum.Critical;
                else if (severity == "Recommended")
                    SFSession.ActionImportance = HPSFSession.ActionImportanceEnum.Recommended;
                else
                    SFSession.ActionImportance = HPSFSession.ActionImportanceEnum.Info;

                SFSession.ActionName = (String)drs[0]["Symptom"];

                // Only 30 and 90 days have their own results. Any other count, including 7, is
                // reported as Ignore_Always: for example, the one-week option gives 7 and so ends
                // up as Ignore_Always.
                IssueResult issueResult = IssueResult.Ignore_Always;
                if (iDays == 30)
                    issueResult = IssueResult.Ignore_EveryMonth;
                else if (iDays == 90)
                    issueResult = IssueResult.Ignore_Every3Months;

                SFSession.ActionResult = issueResult;
                SFSession.ActionSoftPaq = (String)drs[0]["SWSoftPaq"];
                // An AutoSolution of "HPU" is an automatic update, and an empty one is information
                // only. Any other value is manual, and then its type comes from the severity or
                // from the AP_InfoUrl marker.
                if ((string)drs[0]["AutoSolution"] == "HPU")
                {
                    SFSession.ActionSource = HPSFSession.ActionSourceEnum.HPU;
                    SFSession.ActionType = HPSFSession.ActionTypeEnum.Update;
                }
                else if (string.IsNullOrEmpty((string)drs[0]["AutoSolution"]))
                {
                    SFSession.ActionSource = HPSFSession.ActionSourceEnum.Manual;
                    SFSession.ActionType = HPSFSession.ActionTypeEnum.InformationOnly;
                }
                else
                {
                    SFSession.ActionSource = HPSFSession.ActionSourceEnum.Manual;
                    if (severity == "RecommendedInfo")
                        SFSession.ActionType = HPSFSession.ActionTypeEnum.Advisory;
                    else if ((string)drs[0]["AP_InfoUrl"] == "_UPDATE_")
                        SFSession.ActionType = HPSFSession.ActionTypeEnum.Update;
                    else
                        SFSession.ActionType = HPSFSession.ActionTypeEnum.UpdateOrSetting;
                }

                SFSession.ActionStatus = HPSFSession.ActionStatusEnum.Ignored;
                // Called only after every Action field has been set, so the recorded entry
                // describes this issue.
                SFSession.addActionInfo();
                if (SFSession != null)
                    System.Windows.Application.Current.Properties["HPSF_Session"] = SFSession;
            }
            catch
            {
            }            
        }
    }
}
