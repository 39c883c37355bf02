using System;
using System.Collections;
using System.Data;
using System.Xml;
using HP.ActiveSupportLibrary;

namespace GalroMex.Data
{
    /// <summary>
    /// Results of the system analysis.
    /// </summary>
    public class dsActiveCheckRes : DataSet
    {
        private AC_ResultsDataTable tableAC_Results;

        /// <summary>
        /// Creates the dataset with an empty results table.
        /// </summary>
        public dsActiveCheckRes()
        {
            DataSetName = "dsActiveCheckRes";
            tableAC_Results = new AC_ResultsDataTable();
            Tables.Add(tableAC_Results);
        }

        /// <summary>
        /// One row per issue of the analysis.
        /// </summary>
        public AC_ResultsDataTable AC_Results
        {
            get { return tableAC_Results; }
        }

        /// <summary>
        /// Fills AC_Results from the results of the last analysis; with includePostponed the
        /// postponed issues (non-empty Persistance) are kept too.
        /// </summary>
        public void loadAcData(string filter, bool includePostponed)
        {
            csSettings settings = new csSettings();
            tableAC_Results.Clear();
            // The scan's results, then the update tool's packages, in the same format
            foreach (string sFile in new string[] { "issueresult2.xml", "hpupackages.xml" })
            {
                XmlDocument results = ActiveSupportLibrary.loadXml(settings.getAssetAgentPath() + sFile);
                if (results == null)
                {
                    continue;
                }
                foreach (XmlElement issue in results.DocumentElement.SelectNodes("ISSUE[@DETECTED='1']"))
                {
                    string sGuid = issue.GetAttribute("GUID");
                    // Failed issues are dated 200 years ahead, ignored ones until the day the user chose
                    string sPersistance = ActiveSupportLibrary.readSetting(ActiveSupportLibrary.FailedIssuesKey, sGuid, "");
                    if (sPersistance == "" && settings.isIgnoredIssue(sGuid))
                    {
                        sPersistance = ActiveSupportLibrary.readSetting(ActiveSupportLibrary.IgnoredIssuesKey, sGuid, "");
                    }
                    if (settings.isPendingIssue(sGuid) || (sPersistance != "" && !includePostponed))
                    {
                        continue;
                    }

                    XmlDocument texts = ActiveSupportLibrary.loadXml(settings.getAppPath() + "guid\\" + sGuid + ".xml") ?? new XmlDocument();
                    XmlElement info = issue["FREEINFO"] ?? results.CreateElement("FREEINFO");
                    string sSymptom = issueText(texts, settings.getAslLanguage(), "TITLE", "ALERT", "ADVICE");
                    // Only an issue with a text, or one that brings its own, can be shown
                    if (sSymptom == "" && info["TYPE"] == null)
                    {
                        continue;
                    }

                    AC_ResultsRow row = tableAC_Results.NewAC_ResultsRow();
                    foreach (DataColumn column in tableAC_Results.Columns)
                    {
                        row[column] = column.DataType == typeof(bool) ? (object)false : "";
                    }
                    row.GUID = sGuid;
                    row.Symptom = sSymptom != "" ? sSymptom : infoText(info, "TITLE");
                    string sDescription = issueText(texts, settings.getAslLanguage(), "ADVICE");
                    row["Description"] = sDescription != "" ? sDescription : infoText(info, "DESCRIPTION");
                    row["Severity"] = issue.GetAttribute("SEVERITY");
                    row["Category"] = issue.GetAttribute("CATEGORY");
                    row["AutoSolution"] = issue.GetAttribute("AUTOSOLUTION");
                    row["AP_InfoUrl"] = issue.GetAttribute("INFOURL");
                    row["SWSoftPaq"] = infoText(info, "SOFTPAQ");
                    row["SWType"] = infoText(info, "SWTYPE");
                    row["MoreUrl"] = infoText(info, "URL");
                    row["SilentInstall"] = infoText(info, "SILENT");
                    row["Return0"] = infoText(info, "RETURN0");
                    row["Return1603"] = infoText(info, "RETURN1603");
                    row["Return3010"] = infoText(info, "RETURN3010");
                    row["CausesReboot"] = infoText(info, "REBOOT") == "true";
                    row["ExceptionSP"] = infoText(info, "EXCEPTION") == "true";
                    row.Persistance = sPersistance;
                    tableAC_Results.Rows.Add(row);
                }
            }
            if (filter != "")
            {
                foreach (DataRow row in tableAC_Results.Select("NOT (" + filter + ")"))
                {
                    tableAC_Results.Rows.Remove(row);
                }
            }
        }

        /// <summary>
        /// First text of an issue's guid\ file among the parts, in the language, else in English; "" when none.
        /// </summary>
        private static string issueText(XmlDocument texts, string sLang, params string[] parts)
        {
            foreach (string sTextLang in new string[] { sLang, "en" })
            {
                foreach (string sPart in parts)
                {
                    XmlNode text = texts.SelectSingleNode("LOCALIZATION/" + sPart + "/" + sTextLang);
                    if (text != null)
                    {
                        return text.InnerText;
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Text of a child of the issue's FREEINFO, "" when absent.
        /// </summary>
        private static string infoText(XmlElement info, string sName)
        {
            return info[sName] == null ? "" : info[sName].InnerText;
        }

        /// <summary>
        /// Table of the analysis results.
        /// </summary>
        public class AC_ResultsDataTable : DataTable, IEnumerable
        {
            private static readonly string[] textColumns = { "GUID", "Symptom", "Description", "Severity",
                "Category", "AutoSolution", "AP_InfoUrl", "SWSoftPaq", "SWType", "MoreUrl", "SilentInstall",
                "Return0", "Return1603", "Return3010", "SeverityImage", "SortOrder", "GoImage", "Persistance" };

            private static readonly string[] flagColumns = { "CheckForFix", "CausesReboot", "ExceptionSP" };

            /// <summary>
            /// Creates the table with its columns and no rows.
            /// </summary>
            public AC_ResultsDataTable()
            {
                TableName = "AC_Results";
                foreach (string column in textColumns)
                {
                    Columns.Add(column, typeof(string));
                }
                foreach (string column in flagColumns)
                {
                    Columns.Add(column, typeof(bool));
                }
            }

            /// <summary>
            /// New detached row with the table's schema.
            /// </summary>
            public AC_ResultsRow NewAC_ResultsRow()
            {
                return (AC_ResultsRow)NewRow();
            }

            /// <summary>
            /// Enumerates the rows.
            /// </summary>
            public IEnumerator GetEnumerator()
            {
                return Rows.GetEnumerator();
            }

            protected override DataTable CreateInstance()
            {
                return new AC_ResultsDataTable();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new AC_ResultsRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(AC_ResultsRow);
            }
        }

        /// <summary>
        /// Row of AC_Results.
        /// </summary>
        public class AC_ResultsRow : DataRow
        {
            internal AC_ResultsRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Identifier of the issue.
            /// </summary>
            public string GUID
            {
                get { return (string)this["GUID"]; }
                set { this["GUID"] = value; }
            }

            /// <summary>
            /// Title of the issue.
            /// </summary>
            public string Symptom
            {
                get { return (string)this["Symptom"]; }
                set { this["Symptom"] = value; }
            }

            /// <summary>
            /// Date text: until when the issue is postponed, or when it was fixed.
            /// </summary>
            public string Persistance
            {
                get { return (string)this["Persistance"]; }
                set { this["Persistance"] = value; }
            }

            /// <summary>
            /// Pack path of the row's icon.
            /// </summary>
            public string SeverityImage
            {
                get { return (string)this["SeverityImage"]; }
                set { this["SeverityImage"] = value; }
            }
        }
    }
}
