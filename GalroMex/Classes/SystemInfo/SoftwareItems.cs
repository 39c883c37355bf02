/*
 * Reads the machine's uninstall registry entries and sorts each program that has a display name
 * into one of three lists: vendor packages, Microsoft packages, or all other programs that carry
 * no SystemComponent value. The constructor does all the work once. For each of two registry
 * sources it walks every subkey and reads Publisher, DisplayName and DisplayVersion. It then picks
 * a list from the publisher and name text, normalises the publisher and version, and adds the
 * entry unless that list already holds the same name and version. The three read-only properties
 * expose the lists, which are filled only in the constructor.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace GalroMex.Classes.SystemInfo
{
    /// <summary>
    /// Installed software read from the registry uninstall keys, grouped by publisher.
    /// </summary>
    public class SoftwareItems
    {
        /// <summary>
        /// Registry hive key
        /// </summary>
        private const UInt32 HKEY_LOCAL_MACHINE = 0x80000002;

        /// <summary>
        /// Registry Uninstall key
        /// </summary>
        private const String SubKeyMain = "Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\";

        /// <summary>
        /// List of installed Software.
        /// </summary>
        private List<SoftwareItem> softwareList;

        /// <summary>
        /// List of installed Software.
        /// </summary>
        private List<HPSoftwareItem> hpsoftwareList;

        /// <summary>
        /// List of installed Software.
        /// </summary>
        private List<MSSoftwareItem> mssoftwareList;

        /// <summary>
        /// List of installed software.
        /// </summary>
        public IEnumerable<SoftwareItem> SoftwareList
        {
            // Entries that matched neither the vendor nor the Microsoft tests, had a display name
            // and carried no SystemComponent value.
            get { return softwareList; }
        }

        /// <summary>
        /// List of installed software.
        /// </summary>
        public IEnumerable<HPSoftwareItem> HPSoftwareList
        {
            // Entries matched as vendor packages by publisher or display name. Their publisher is
            // replaced by the fixed vendor name when it was empty or began with "hp".
            get { return hpsoftwareList; }
        }

        /// <summary>
        /// List of installed software.
        /// </summary>
        public IEnumerable<MSSoftwareItem> MSSoftwareList
        {
            // Entries matched as Microsoft by publisher prefix or by "microsoft" anywhere in the
            // display name, unless the vendor tests matched too.
            get { return mssoftwareList; }
        }



        /// <summary>
        /// Reads the installed software lists from the registry.
        /// </summary>
        public SoftwareItems()
        {
            // Any exception outside the per-entry try blocks silently ends the whole scan here,
            // keeping whatever entries were added up to that point.
            try
            {
                // The lists are created before any registry access, so a failed scan still leaves
                // empty lists for the properties to return.
                softwareList = new List<SoftwareItem>();
                hpsoftwareList = new List<HPSoftwareItem>();
                mssoftwareList = new List<MSSoftwareItem>();

                // The settings object is used only to ask whether the system is 64-bit, which
                // decides the source of the second pass.
                csSettings SFSettings = new csSettings();

                //registry location for uninstall information
                string[] sRegPath = new string[2] { @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", "" };
                // These locals live across loop iterations and are reset at the end of each entry,
                // so values read from one subkey do not carry into the next.
                string sDisplayname = ""; //Program Title
                string sPublisher = "";
                string sVersion = "";
                int nAppCouner = 0;

                // There are two passes. The first reads the uninstall key under
                // HKEY_LOCAL_MACHINE. On a 64-bit system the second uses the key returned by
                // GetApplicationsOn64 instead of the one opened from sRegPath[1].
                for (int i = 0; i < 2; i++)
                {
                    RegistryKey uninstallKey = Registry.LocalMachine.OpenSubKey(sRegPath[i]);

                    if (i == 1 && SFSettings.is64BitSystem())
                    {
                        try
                        {
                            HP.ActiveSupportLibrary.ActiveSupportLibrary AslLibrary = new HP.ActiveSupportLibrary.ActiveSupportLibrary();
                            // The key opened for this pass is closed before the library's key
                            // takes its place.
                            if (uninstallKey != null)
                                uninstallKey.Close();
                            uninstallKey = AslLibrary.GetApplicationsOn64();
                        }
                        catch { }
                    }



                    // A pass with no key is skipped. A program listed in both passes lands once
                    // per list because of the duplicate check below.
                    if (uninstallKey != null)
                    {
                        String[] strSubKeysArray = uninstallKey.GetSubKeyNames();
                        if (strSubKeysArray.Length > 0)
                        {
                            if (strSubKeysArray != null)
                            {
                                object oPublisher = null;
                                object oVersion = null;
                                object oDisplayname = null;
                                bool bisHPDriverInstallPackage = false;
                                bool bisMSDriverInstallPackage = false;
                                bool bVersionExists = true;
                                bool bAppNameError = false;

                                foreach (string subKeyname in strSubKeysArray)
                                {
                                    // The flags are cleared for each subkey. The vendor flag is
                                    // tested before the Microsoft flag, so an entry matching both
                                    // goes to hpsoftwareList.
                                    bisHPDriverInstallPackage = false;
                                    bisMSDriverInstallPackage = false;
                                    bAppNameError = false;

                                    // A subkey removed since the names were read cannot be opened and is skipped.
                                    RegistryKey subKey = uninstallKey.OpenSubKey(subKeyname);
                                    if (subKey == null)
                                        continue;

                                    //Looking for HP Application in "Publisher Name"
                                    oPublisher = subKey.GetValue("Publisher", null);
                                    if (oPublisher != null)
                                    {
                                        sPublisher = (String)oPublisher;
                                        if (sPublisher.ToLower().StartsWith("hp") || sPublisher.ToLower().IndexOf("velvito-calmelix") > -1)
                                        {
                                            bisHPDriverInstallPackage = true;
                                        }
                                        else if (sPublisher.ToLower().StartsWith("microsoft"))
                                        {
                                            bisMSDriverInstallPackage = true;
                                        }
                                    }
                                    else
                                    {
                                        sPublisher = "";
                                    }

                                    //Looking for HP Application in "Application Name"
                                    oDisplayname = subKey.GetValue("DisplayName", null);
                                    if (oDisplayname != null && (string)oDisplayname != "")
                                    {
                                        sDisplayname = (String)oDisplayname;
                                        if (sDisplayname.ToLower().IndexOf(" hp ", 0, sDisplayname.Length) > 0 || sDisplayname.ToLower().IndexOf("velvito-calmelix") > -1 || sDisplayname.ToLower().StartsWith("hp"))
                                        {
                                            bisHPDriverInstallPackage = true;
                                        }
                                        if (sDisplayname.ToLower().IndexOf(" microsoft ", 0, sDisplayname.Length) > 0 || sDisplayname.ToLower().IndexOf("microsoft") > -1 || sDisplayname.ToLower().StartsWith("microsoft"))
                                        {
                                            bisMSDriverInstallPackage = true;
                                        }
                                    }
                                    else { bAppNameError = true; }

                                    // Looking for the Version Number
                                    oVersion = subKey.GetValue("DisplayVersion", null);
                                    // Only the presence of a version is recorded here; the value
                                    // is read again in whichever branch handles the entry.
                                    bVersionExists = (oVersion != null);

                                    //Don't include Windows Hot Fixes in list!
                                    object oMicrosoftNonDriver = subKey.GetValue("SystemComponent", null);

                                    // If HP App
                                    if (bisHPDriverInstallPackage && !bAppNameError)
                                    {
                                        // A failure inside this branch, such as a DisplayVersion
                                        // that is not a string, drops only this entry.
                                        try
                                        {
                                            //Have Publisher Name
                                            if (sPublisher == "" || sPublisher.ToLower().StartsWith("hp"))
                                            {
                                                sPublisher = "Velvito-Calmelix";
                                            }

                                            // Software Version Number exists in registry
                                            if (bVersionExists)
                                            {
                                                sVersion = (String)subKey.GetValue("DisplayVersion");
                                                if (sVersion == "")
                                                    sVersion = "-----";
                                            }
                                            else
                                                sVersion = "-----";

                                            // A linear scan looks for an entry with the same
                                            // DisplayName and AppVersion. The same name with a
                                            // different version, such as "1.0" and "1.1", is added
                                            // as a separate entry.
                                            bool bStop = false;
                                            foreach (HPSoftwareItem swtmpItem in hpsoftwareList)
                                            {
                                                if (swtmpItem.DisplayName == sDisplayname && swtmpItem.AppVersion == sVersion)
                                                {
                                                    bStop = true;
                                                    break;
                                                }
                                            }

                                            if (!bStop)
                                                hpsoftwareList.Add(new HPSoftwareItem(sDisplayname, sPublisher, sVersion));

                                            nAppCouner++;
                                        }
                                        catch { }
                                    }
                                    // MS App
                                    else if (bisMSDriverInstallPackage && !bAppNameError)
                                    {
                                        try
                                        {
                                            //Have Publisher Name
                                            if (sPublisher == "" || sPublisher.ToLower().StartsWith("microsoft"))
                                            {
                                                sPublisher = "Microsoft";
                                            }

                                            // Software Version Number exists in registry
                                            if (bVersionExists)
                                            {
                                                sVersion = (String)subKey.GetValue("DisplayVersion");
                                                if (sVersion == "")
                                                    sVersion = "-----";
                                            }
                                            else
                                                sVersion = "-----";

                                            bool bStop = false;
                                            foreach (MSSoftwareItem swtmpItem in mssoftwareList)
                                            {
                                                if (swtmpItem.DisplayName == sDisplayname && swtmpItem.AppVersion == sVersion)
                                                {
                                                    bStop = true;
                                                    break;
                                                }
                                            }

                                            if (!bStop)
                                                mssoftwareList.Add(new MSSoftwareItem(sDisplayname, sPublisher, sVersion));

                                            nAppCouner++;
                                        }
                                        catch { }
                                    }
                                    //Non HP Applications
                                    else
                                    {
                                        //Eliminates any non Application Listing (No linking to "DisplayName")
                                        // Don't include Windows Hot Fixes in list!
                                        try
                                        {
                                            // Entries with any SystemComponent value or without a
                                            // display name are dropped here. An empty publisher is
                                            // shown as "--------", so publisher "", name "Tool"
                                            // and version "" become ("Tool", "--------", "-----").
                                            if ((oMicrosoftNonDriver == null) && !bAppNameError)
                                            {
                                                if (sPublisher == "")
                                                {
                                                    sPublisher = "--------";
                                                }

                                                // Software Version Number exists in registry
                                                if (bVersionExists)
                                                {
                                                    sVersion = (String)subKey.GetValue("DisplayVersion");
                                                    if (sVersion == "")
                                                        sVersion = "-----";
                                                }
                                                else
                                                    sVersion = "-----";

                                                bool bStop = false;
                                                foreach (SoftwareItem swtmpItem in softwareList)
                                                {
                                                    if (swtmpItem.DisplayName == sDisplayname && swtmpItem.AppVersion == sVersion)
                                                    {
                                                        bStop = true;
                                                        break;
                                                    }
                                                }

                                                if (!bStop)
                                                    softwareList.Add(new SoftwareItem(sDisplayname, sPublisher, sVersion));
                                                nAppCouner++;
                                            }
                                        }
                                        catch { }
                                    }

                                    // Resetting here keeps the shared locals clean for the next
                                    // subkey; bisMSDriverInstallPackage and bAppNameError are
                                    // instead cleared at the top of the loop.
                                    sPublisher = "";
                                    sVersion = "";
                                    oPublisher = null;
                                    oMicrosoftNonDriver = null;
                                    oDisplayname = null;
                                    bisHPDriverInstallPackage = false;
                                    bVersionExists = true;
                                    sDisplayname = "";
                                    // Each subkey is closed after its values are read, even when
                                    // the branch above failed and its exception was swallowed.
                                    subKey.Close();
                                }
                            }
                        }
                        // The key of this pass is closed before the next pass opens or obtains its
                        // own.
                        uninstallKey.Close();
                    }
                }
            }
            catch { }
        }
    }
}
