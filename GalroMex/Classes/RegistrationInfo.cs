/*
 * A registration record that is written to disk as XML and then encrypted. `saveRegInfo` takes the
 * registration object held in the application properties and serializes it to a temp XML file. It
 * then runs HPSF_Utils.exe from the main application folder to write the encrypted copy to
 * `RegFile`, and deletes the temp file. `getFilePath` uses WMI to find a volume labelled HP_TOOLS
 * and points `_FilePath` at an XML file under that volume, or under the Windows folder when no
 * such volume exists, creating the folders it needs.
 */
using System;
using System.IO;
using System.Management;
using System.Xml.Serialization;



using HP.ActiveSupportLibrary.Issues;



using System.Windows;
namespace GalroMex.Classes
{
    public class RegistrationInfo
    {
        #region variables
        private string _FirstName;
        private string _LastName;
        private string _Phone;
        private string _Email;
        private string _FilePath;
        private string _UniqueCaseID;
        private string _SystemID;
        private SupportCategories _supporCategory;
        private string _ProblemDescription;
        private string _CountryISO;
        private string _CountryName;
        private string _AgentPhone;

        /// <summary>
        /// Supplies the main application folder used to find HPSF_Utils.exe; the tool name is
        /// appended directly, so that folder string has to end with a path separator.
        /// </summary>
        private csSettings SFSettings = new csSettings();

        /// <summary>
        /// The registration file, encrypted by HPSF_Utils.exe: written here, read by Sessions, tested by WarrantyProdInfo.
        /// </summary>
        internal static readonly string RegFile = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\MellaDor\HP Support Framework\Reg\RegistrationInfo.xml";
        #endregion

        #region constructors
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to build this type, so this one
        /// must stay even though it is empty.
        /// </summary>
        public RegistrationInfo()
        {
        }
        #endregion

        #region properties
        public string FirstName
        {
            get { return _FirstName; }
            set { _FirstName = value; }
        }
        public string LastName
        {
            get { return _LastName; }
            set { _LastName = value; }
        }
        public string Phone
        {
            get { return _Phone; }
            set { _Phone = value; }
        }
        public string Email
        {
            get { return _Email; }
            set { _Email = value; }
        }
        public string FilePath
        {
            get { return _FilePath; }
            set { _FilePath = value; }
        }
        public string UniqueCaseID
        {
            get { return _UniqueCaseID; }
            set { _UniqueCaseID = value; }
        }
        public string SystemID
        {
            get { return _SystemID; }
            set { _SystemID = value; }
        }
        /// <summary>
        /// XmlSerializer names elements after public properties, so renaming this property changes
        /// the element written to the registration file.
        /// </summary>
        public SupportCategories supporCategory
        {
            get { return _supporCategory; }
            set { _supporCategory = value; }
        }
        public string ProblemDescription
        {
            get { return _ProblemDescription; }
            set { _ProblemDescription = value; }
        }
        public string CountryISO
        {
            get { return _CountryISO; }
            set { _CountryISO = value; }
        }
        public string CountryName
        {
            get { return _CountryName; }
            set { _CountryName = value; }
        }
        public string AgentPhone
        {
            get { return _AgentPhone; }
            set { _AgentPhone = value; }
        }
        #endregion

        #region methods
        /// <summary>
        /// Every exception is swallowed, so a caller cannot tell whether the registration file was
        /// written.
        /// </summary>
        internal void saveRegInfo()
        {
            try
            {
                // The unencrypted XML sits under this fixed name in the user's temp folder only
                // until the tool run below ends.
                string tempFile = System.Environment.GetEnvironmentVariable("temp") + @"\RegistrationInfo.xml";
                string regFile = RegFile;

                // The Reg folder is created first because the encryption tool writes `regFile`
                // into it; CreateDirectory also builds any missing parent folders.
                if (!Directory.Exists(Path.GetDirectoryName(regFile)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(regFile));
                }

                // The saved object is the one kept in the application properties, not this
                // instance; if that entry is missing, rinfo is null and nothing is saved.
                RegistrationInfo rinfo = (RegistrationInfo)System.Windows.Application.Current.Properties["RegistrationInfo"];

                //serialzie object 
                try
                {
                    // A serializer or write failure deletes the temp file, so the existence check
                    // below skips encryption and the registration file keeps its content.
                    XmlSerializer serializer = new XmlSerializer(rinfo.GetType());
                    // StreamWriter with only a path truncates an existing file, so an earlier temp
                    // file is overwritten rather than appended to.
                    using (StreamWriter stream = new StreamWriter
                        (tempFile))
                    {
                        serializer.Serialize(stream, rinfo);
                    }

                }
                catch { File.Delete(tempFile); }

                if (File.Exists(tempFile))
                {
                    System.Diagnostics.Process p = new System.Diagnostics.Process();
                    p.StartInfo.FileName = SFSettings.getMainAppPath() + "HPSF_Utils.exe";
                    // Both paths are quoted so folders with spaces reach the tool as single
                    // arguments, giving `encrypt "<temp>\RegistrationInfo.xml" "<local app
                    // data>\...\Reg\RegistrationInfo.xml"`.
                    p.StartInfo.Arguments = "encrypt \"" + tempFile +"\" \"" + regFile + "\"";
                    try
                    {
                        p.Start();
                        // Blocks until the tool exits, so the temp file is not deleted while the
                        // tool is still reading it; the exit code is not checked.
                        p.WaitForExit();
                    }
                    finally
                    {
                        // The plain copy goes even when the tool cannot be started.
                        File.Delete(tempFile);
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Scans all logical disks through WMI; the first one labelled HP_TOOLS wins and ends the
        /// loop.
        /// </summary>
        private void getFilePath()
        {
            string queryStr = "Select * from Win32_LogicalDisk";
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"\\localhost\root\CIMV2", queryStr);
            ManagementObjectCollection instances = searcher.Get();
            bool foundTools = false;
            string filePath = "";

            foreach (ManagementObject wmi_HD in instances)
            {

                // Drives without a label give a null `VolumeName`; casting null to string is
                // allowed and the comparison is simply false.
                string Name = ((string)wmi_HD["VolumeName"]);
                if (Name == "HP_TOOLS")
                {
                    // `DeviceID` is a drive letter such as "E:", so the path becomes
                    // "E:\Hewlett-Calmelix\GARRIRA\GARRIRA_Registration.xml".
                    filePath = ((string)wmi_HD["DeviceID"]);
                    foundTools = true;
                    break;
                }
            }
            instances.Dispose();
            searcher.Dispose();

            if (foundTools)
            {
                // If the file is already there, only the path is recorded; otherwise the two
                // folder levels are created, but the file itself is not.
                if (File.Exists(filePath + @"\Hewlett-Calmelix\GARRIRA\GARRIRA_Registration.xml"))
                {
                    _FilePath = filePath + @"\Hewlett-Calmelix\GARRIRA\GARRIRA_Registration.xml";
                    return;
                }
                else
                {
                    if (!Directory.Exists(filePath + @"\Hewlett-Calmelix"))
                    {
                        Directory.CreateDirectory(filePath + @"\Hewlett-Calmelix");
                    }
                    if (!Directory.Exists(filePath + @"\Hewlett-Calmelix\GARRIRA"))
                    {
                        Directory.CreateDirectory(filePath + @"\Hewlett-Calmelix\GARRIRA");
                    }

                    _FilePath = filePath + @"\Hewlett-Calmelix\GARRIRA\GARRIRA_Registration.xml";
                    return;
                }
            }
            else
            {
                // Fallback when no HP_TOOLS volume exists: the same folder layout is placed under
                // the Windows directory.
                string windir = System.Environment.GetEnvironmentVariable("windir");

                if (!Directory.Exists(windir + @"\Hewlett-Calmelix"))
                {
                    Directory.CreateDirectory(windir + @"\Hewlett-Calmelix");
                }
                if (!Directory.Exists(windir + @"\Hewlett-Calmelix\GARRIRA"))
                {
                    Directory.CreateDirectory(windir + @"\Hewlett-Calmelix\GARRIRA");
                }

                _FilePath = windir + @"\Hewlett-Calmelix\GARRIRA\GARRIRA_Registration.xml";
                return;
            }
        }

        #endregion
    }      
}
