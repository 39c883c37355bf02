/*
 * Builds a list of driver entries from a system-information XML document that another part of the
 * program stores in Application.Current.Properties under "SystemInfoSI". Each entry takes the
 * Description of the i-th Win32_SystemDriver node and the DriverType, Manufacturer and Version of
 * the i-th node in a second driver node list, so the two lists are matched only by position.
 * DriverItem holds those four strings, and DriverItems fills its list once, in its constructor.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows;

namespace GalroMex.Classes.SystemInfo
{
    /// <summary>
    /// Holds one driver's four text fields exactly as given, including null or empty values.
    /// </summary>
    public class DriverItem
    {
        private string displayName;
        public string DisplayName
        {
            get { return displayName; }
            set { displayName = value; }
        }

        private string driverType;
        public string DriverType
        {
            get { return driverType; }
            set { driverType = value; }
        }

        private string manufacturer;
        public string Manufacturer
        {
            get { return manufacturer; }
            set { manufacturer = value; }
        }

        private string driverVersion;
        public string DriverVersion
        {
            get { return driverVersion; }
            set { driverVersion = value; }
        }

        public DriverItem(string displayName, string driverType, string manufacturer, string driverVersion)
        {
            this.displayName = displayName;
            this.driverType = driverType;
            this.manufacturer = manufacturer;
            this.driverVersion = driverVersion;
        }
    }

    /// <summary>
    /// DriverList returns the internal list itself, typed as IEnumerable, so callers read the same
    /// list the constructor filled.
    /// </summary>
    public class DriverItems
    {
        private List<DriverItem> driverList;
        public IEnumerable<DriverItem> DriverList
        {
            get {
                return driverList;
            }
        }

        public DriverItems()
        {
            driverList = new List<DriverItem>();
            string driverDesc = "";
            // This starting "Other" never reaches an item: DriverType is read on each pass before
            // any item is built, and if that read fails no item is created.
            string driverType = "Other";
            string driverManu = "";
            string driverVers = "";

            try
            {
                // If nothing is stored under this key, the cast yields null and SelectNodes
                // throws; a stored value that is not an XmlDocument makes the cast throw. Either
                // way the empty catch leaves the list empty. ucTroubleshoot sets this key to null
                // whenever it is hidden.
                XmlDocument xmlDoc = (XmlDocument)Application.Current.Properties["SystemInfoSI"];

                XmlNodeList nlDrivers = xmlDoc.SelectNodes("HPAsset-Lite/Win32_SystemDriver");
                XmlNodeList nlHPDrivers = xmlDoc.SelectNodes("HPAsset-Lite/HP_SystemDriver");
                // The loop count comes from the first list, and the second list is read at the
                // same index. If the second list is shorter, or any child node is missing, an
                // exception ends the loop and entries already added stay. Example: 5 description
                // nodes and 3 detail nodes yield at most 3 entries.
                for (int iX = 0; iX < nlDrivers.Count; iX++)
                {
                    driverDesc = nlDrivers[iX].SelectSingleNode("Description").InnerText;
                    driverType = nlHPDrivers[iX].SelectSingleNode("DriverType").InnerText;
                    driverManu = nlHPDrivers[iX].SelectSingleNode("Manufacturer").InnerText;
                    driverVers = nlHPDrivers[iX].SelectSingleNode("Version").InnerText;

                    // An empty description skips the entry, but its detail fields were already
                    // read, so a missing detail node still stops the loop.
                    if (!string.IsNullOrEmpty(driverDesc))
                    {
                        driverList.Add(new DriverItem(driverDesc, driverType, driverManu, driverVers));
                    }
                    driverDesc = "";
                    driverType = "";
                    driverManu = "";
                    driverVers = "";
                }
            }
            catch { }
        }

        /// <summary>
        /// Does the same walk as the constructor but appends to a caller-supplied list. Entries
        /// already in that list are kept, and after a failure it holds whatever was added before
        /// the exception.
        /// </summary>
        private static void DriverItemsXML(List<DriverItem> driverList2)
        {
            try
            {
                XmlDocument xmlDoc = (XmlDocument)Application.Current.Properties["SystemInfoSI"];

                XmlNodeList nlDrivers = xmlDoc.SelectNodes("HPAsset-Lite/Win32_SystemDriver");
                XmlNodeList nlHPDrivers = xmlDoc.SelectNodes("HPAsset-Lite/HP_SystemDriver");

                string driverDesc = "";
                string driverType = "";
                string driverManu = "";
                string driverVers = "";

                for (int iX = 0; iX < nlDrivers.Count; iX++)
                {
                    driverDesc = nlDrivers[iX].SelectSingleNode("Description").InnerText;
                    driverType = nlHPDrivers[iX].SelectSingleNode("DriverType").InnerText;
                    driverManu = nlHPDrivers[iX].SelectSingleNode("Manufacturer").InnerText;
                    driverVers = nlHPDrivers[iX].SelectSingleNode("Version").InnerText;

                    if (!string.IsNullOrEmpty(driverDesc))
                    {
                        driverList2.Add(new DriverItem(driverDesc, driverType, driverManu, driverVers));
                    }
                    driverDesc = "";
                    driverType = "";
                    driverManu = "";
                    driverVers = "";
                }
            }
            catch { }
        }
    }
}
