using System;
using System.Collections;
using System.Data;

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
            throw new NotImplementedException();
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
