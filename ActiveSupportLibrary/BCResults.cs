using System;

namespace HP.ActiveSupportLibrary
{
    /// <summary>
    /// Result of the battery check for one battery.
    /// </summary>
    public class BCResults
    {
        /// <summary>
        /// Result code of the test (e.g. "0" good, "1" no battery, "3" calibrate).
        /// </summary>
        public string TestResult { get; set; }

        /// <summary>
        /// Number of batteries the computer supports.
        /// </summary>
        public string BatterySupportedCount { get; set; }

        /// <summary>
        /// "True" when the battery is still under warranty.
        /// </summary>
        public string InWarranty { get; set; }

        /// <summary>
        /// Warranty identifier of the battery.
        /// </summary>
        public string WarrantyID { get; set; }
    }
}
