using System;

namespace GalroMex.Data
{
    /// <summary>
    /// Results of the system analysis.
    /// </summary>
    public class dsActiveCheckRes : System.Data.DataSet
    {
        public class AC_ResultsDataTable : System.Data.DataTable
        {
        }
    }
}
