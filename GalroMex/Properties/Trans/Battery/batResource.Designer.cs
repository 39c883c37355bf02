namespace GalroMex.Properties.Trans.Battery
{
    /// <summary>
    /// Texts of the battery check page, read from batResource.resx.
    /// </summary>
    internal class batResource
    {
        private static System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// Resource manager of batResource.resx.
        /// </summary>
        private static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new System.Resources.ResourceManager("GalroMex.Properties.Trans.Battery.batResource", typeof(batResource).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Looks up a text like "Primary battery".
        /// </summary>
        internal static string strBattery1
        {
            get { return ResourceManager.GetString("strBattery1"); }
        }

        /// <summary>
        /// Looks up a text like "Secondary battery".
        /// </summary>
        internal static string strBattery2
        {
            get { return ResourceManager.GetString("strBattery2"); }
        }

        /// <summary>
        /// Looks up a text like "How to calibrate the battery".
        /// </summary>
        internal static string strCalibrating
        {
            get { return ResourceManager.GetString("strCalibrating"); }
        }

        /// <summary>
        /// Looks up a text like "Health:".
        /// </summary>
        internal static string strHealthLabel
        {
            get { return ResourceManager.GetString("strHealthLabel"); }
        }

        /// <summary>
        /// Looks up a text like "Calibrate".
        /// </summary>
        internal static string strHealthValueCalibrate
        {
            get { return ResourceManager.GetString("strHealthValueCalibrate"); }
        }

        /// <summary>
        /// Looks up a text like "Good".
        /// </summary>
        internal static string strHealthValueGood
        {
            get { return ResourceManager.GetString("strHealthValueGood"); }
        }

        /// <summary>
        /// Looks up a text like "Not available".
        /// </summary>
        internal static string strHealthValueInvalid
        {
            get { return ResourceManager.GetString("strHealthValueInvalid"); }
        }

        /// <summary>
        /// Looks up a text like "Replace".
        /// </summary>
        internal static string strHealthValueReplace
        {
            get { return ResourceManager.GetString("strHealthValueReplace"); }
        }

        /// <summary>
        /// Looks up a text like "Weak".
        /// </summary>
        internal static string strHealthValueWeak
        {
            get { return ResourceManager.GetString("strHealthValueWeak"); }
        }

        /// <summary>
        /// Looks up a text like "Starting the battery check. Please wait...".
        /// </summary>
        internal static string strInitializing
        {
            get { return ResourceManager.GetString("strInitializing"); }
        }

        /// <summary>
        /// Looks up a text like "A cell of the battery has failed. The battery needs to be replaced.".
        /// </summary>
        internal static string strMessageBadCell
        {
            get { return ResourceManager.GetString("strMessageBadCell"); }
        }

        /// <summary>
        /// Looks up a text like "The battery failed the check. The battery needs to be replaced.".
        /// </summary>
        internal static string strMessageBatFailure
        {
            get { return ResourceManager.GetString("strMessageBatFailure"); }
        }

        /// <summary>
        /// Looks up a text like "The battery needs to be calibrated, so that the charge it reports is accurate again.".
        /// </summary>
        internal static string strMessageCalib
        {
            get { return ResourceManager.GetString("strMessageCalib"); }
        }

        /// <summary>
        /// Looks up a text like "The battery no longer holds a full charge, so the computer runs on it for a shorter time.".
        /// </summary>
        internal static string strMessageCapacityLow
        {
            get { return ResourceManager.GetString("strMessageCapacityLow"); }
        }

        /// <summary>
        /// Looks up a text like "The battery works properly. No action is needed.".
        /// </summary>
        internal static string strMessageHealthInfo
        {
            get { return ResourceManager.GetString("strMessageHealthInfo"); }
        }

        /// <summary>
        /// Looks up a text like "Connect the AC adapter to check the battery.".
        /// </summary>
        internal static string strMessageNeedAC
        {
            get { return ResourceManager.GetString("strMessageNeedAC"); }
        }

        /// <summary>
        /// Looks up a text like "No battery was found. Make sure that the battery is inserted correctly.".
        /// </summary>
        internal static string strMessageNoBat
        {
            get { return ResourceManager.GetString("strMessageNoBat"); }
        }

        /// <summary>
        /// Looks up a text like "The battery is not covered by a warranty.".
        /// </summary>
        internal static string strMessageNowarranty
        {
            get { return ResourceManager.GetString("strMessageNowarranty"); }
        }

        /// <summary>
        /// Looks up a text like "Buy a replacement battery".
        /// </summary>
        internal static string strMessagePurchPrimary
        {
            get { return ResourceManager.GetString("strMessagePurchPrimary"); }
        }

        /// <summary>
        /// Looks up a text like "Buy a secondary battery".
        /// </summary>
        internal static string strMessagePurchSecond
        {
            get { return ResourceManager.GetString("strMessagePurchSecond"); }
        }

        /// <summary>
        /// Looks up a text like "The battery could not be checked. Remove the battery, insert it again and run the check again.".
        /// </summary>
        internal static string strMessageRemBat
        {
            get { return ResourceManager.GetString("strMessageRemBat"); }
        }

        /// <summary>
        /// Looks up a text like "This computer can use a secondary battery.".
        /// </summary>
        internal static string strMessageSupSecond
        {
            get { return ResourceManager.GetString("strMessageSupSecond"); }
        }

        /// <summary>
        /// Looks up a text like "Contact support to replace the battery under warranty".
        /// </summary>
        internal static string strMessageWarranty
        {
            get { return ResourceManager.GetString("strMessageWarranty"); }
        }

        /// <summary>
        /// Looks up a text like "The battery check did not finish. Run the check again.".
        /// </summary>
        internal static string strRerun
        {
            get { return ResourceManager.GetString("strRerun"); }
        }

        /// <summary>
        /// Looks up a text like "Charging".
        /// </summary>
        internal static string strStatusCharging
        {
            get { return ResourceManager.GetString("strStatusCharging"); }
        }

        /// <summary>
        /// Looks up a text like "Discharging".
        /// </summary>
        internal static string strStatusDischarging
        {
            get { return ResourceManager.GetString("strStatusDischarging"); }
        }

        /// <summary>
        /// Looks up a text like "Not available".
        /// </summary>
        internal static string strStatusInvalid
        {
            get { return ResourceManager.GetString("strStatusInvalid"); }
        }

        /// <summary>
        /// Looks up a text like "Charge:".
        /// </summary>
        internal static string strStatusLabel
        {
            get { return ResourceManager.GetString("strStatusLabel"); }
        }

        /// <summary>
        /// Looks up a text like "Checking the battery. Please wait...".
        /// </summary>
        internal static string strTestingMessage
        {
            get { return ResourceManager.GetString("strTestingMessage"); }
        }

        /// <summary>
        /// Looks up a text like "Warranty ID:".
        /// </summary>
        internal static string strWarrantyID
        {
            get { return ResourceManager.GetString("strWarrantyID"); }
        }
    }
}
