using System;
using System.Linq;
using hpCASL;
using System.IO;
using System.Xml;
using Microsoft.Win32;

namespace CASLExec
{
    /// <summary>
    /// Command-line entry point. The first argument picks the action (1 reads, 2 writes), and the
    /// process exit code carries the enReturnCode of that action.
    /// </summary>
    static class Program
    {
        private const int GETWSD = 1;
        private const int SETWSD = 2;

        /// <summary>
        /// Stays -1 when no argument is given, the action is unknown, or action 2 comes without a
        /// date. Callers can tell that apart from any CASL return code.
        /// </summary>
        private static int exitCode = -1;

        // [STAThread] is needed on the main method because isCaslCompatible() launches IE in a separate thread as 
        // required by IE, but hpCaslDiagnostics can only be called in the main thread which can only have STA ApartmentState.
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length > 0)
            {
                // A non-numeric first argument throws here, outside any try block.
                int action = Convert.ToInt32(args[0]);
                string date;
                switch (action)
                {
                    case GETWSD:
                        exitCode = (int)getWSD();
                        break;
                    case SETWSD:
                        if (args.Length > 1)
                        {
                            date = args[1];
                            exitCode = (int)setWSD(date);
                        }
                        break;                    
                    default:
                        break;
                }
            }

            return exitCode;
        }

        /// <summary>
        /// Convert the date from desired format into CASL format
        /// </summary>
        /// <param name="WSDDate">Desired date(eg: 20130321)</param>
        /// <returns>Warranty Start Date in CASL format(eg: 313330333231)</returns>
        private static String convertDateToCASL(String WSDDate)
        {
            // Drops the century, so only yymmdd is stored. Each digit's character code is written
            // in hex and then read back as a decimal number. Example: "20130321" gives "130321",
            // '1' (0x31) becomes "31", and the result is "313330333231". Only the digits 0-9 give
            // codes 30-39 with no hex letters, so input must be all digits, and anything shorter
            // than 2 characters throws.
            char[] dateChar = WSDDate.Substring(2).ToCharArray();
            string result = "";
            for (int i = 0; i < dateChar.Length; i++)
            {
                result += Convert.ToInt32(((int)dateChar[i]).ToString("X"));
            }

            return result;        
        }

        /// <summary>
        /// Convert the date from desired format into CASL format. The yy part is moved from field 4 to field 6,
        /// There are different 2 and 2 characters in field 7(WarrantyEndDate) indicates this is legacy format.
        /// </summary>
        /// <param name="WSDDate">Desired date(eg: 20130321)</param>
        /// <returns>Warranty Start Date in CASL format(eg: 303332313300)</returns>
        private static String convertDateToLegacyCASL(String WSDDate)
        {
            // Builds mm + dd + the last year digit, so only one digit of the year is kept.
            // Example: "20130321" gives "03213", which becomes "3033323133" plus the "00" trailer,
            // so "303332313300".
            char[] dateChar = (WSDDate.Substring(4, 2) + WSDDate.Substring(6, 2) + WSDDate.Substring(3, 1)).ToCharArray();
            string result = "";
            for (int i = 0; i < dateChar.Length; i++)
            {                
                result += Convert.ToInt32(((int)dateChar[i]).ToString("X"));
            }

            return result + "00";
        }

        /// <summary>
        /// Convert the date from CASL format into desired format
        /// </summary>
        /// <param name="CASLDate">Warranty Start Date in CASL format(eg: 313330333231)</param>
        /// <returns>Desired date(eg: 20130321)</returns>
        private static String convertDateFromCASL(String CASLDate)
        {
            // Works on pairs, so the input must have an even length. Each pair is parsed as a
            // decimal number minus 30, turning "31" into 1. Example: "313330333231" gives
            // "130321", which becomes "20130321".
            char[] dateChar = CASLDate.ToCharArray();
            string result = "";                       
            for (int i = 0; i < dateChar.Length; i+=2)
            {
                result += (Convert.ToInt32(dateChar[i].ToString() + dateChar[i + 1].ToString()) - 30).ToString();
            }

            // An all-zero stored date passes through as eight zeros instead of getting the "20"
            // century prefix.
            if (result == "000000")
            {
                result = "00000000";
            }
            else
            {
                result = "20" + result.Substring(0, 2) + result.Substring(2, 2) + result.Substring(4, 2);
            }

            return result;
        }

        /// <summary>
        /// Convert the date from legacy CASL format into desired format. The year digit is moved from 5th character 
        /// to 4th character
        /// </summary>
        /// <param name="CASLDate">Warranty Start Date in CASL format(eg: 303332313300)</param>
        /// <returns>Desired date(eg: 20030321)</returns>
        private static String convertDateFromLegacyCASL(String CASLDate)
        {
            char[] dateChar = CASLDate.ToCharArray();
            string result = "";
            // Stops before the last pair, which skips the "00" trailer written by
            // convertDateToLegacyCASL.
            for (int i = 0; i < dateChar.Length - 2; i += 2)
            {
                result +=  (Convert.ToInt32(dateChar[i].ToString() + dateChar[i + 1].ToString()) - 30);
            }

            if (result == "00000")
            {
                result = "00000000";
            }
            else
            {
                // Rebuilds the year as 200 plus the stored digit. Example: "303332313300" gives
                // "03213", which becomes "20030321". A date written for 2013 therefore reads back
                // as 2003.
                result = "200" + result.Substring(4, 1)+ result.Substring(0, 2) + result.Substring(2, 2);
            }

            return result;
        }

        /// <summary>
        /// Write the warranty start date using CASL command.
        /// </summary>
        /// <param name="wsd">Desired date(eg: 20130321)</param>
        /// <returns>enReturnCode: 0 - success</returns>
        private static enReturnCode setWSD(string wsd)
        {
            IhpCaslDiagnostics iCASLDiag = null;
            enReturnCode errCode = enReturnCode.CASL_ERR_FATAL;

            try
            {
                // Convert wsd ot CASL format
                string wsdCASL = convertDateToCASL(wsd);

                // Start Set request
                XmlDocument inXmlDoc = new XmlDocument();
                XmlDocument outXmlDoc = new XmlDocument();

                // The namespace matches the xmlns that CreateNsMgr later picks up from the
                // response root.
                string inXmlText = "<?xml version=\"1.0\" encoding=\"utf-8\"?><SetDiagsDataInput xmlns=\"schemas-hp-com.casl\"><Input><Data><Warranty>" + wsdCASL + "</Warranty></Data></Input></SetDiagsDataInput>";

                iCASLDiag = new ChpCaslDiagnostics();

                inXmlDoc.LoadXml(inXmlText);
                errCode = iCASLDiag.Set(inXmlDoc);

                if (errCode == 0)
                {

                    // Read it back out.  This will give us the format of output it gives us
                    // if it doesn't match, we will know that writting in that format did not work
                    errCode = iCASLDiag.Get(ref outXmlDoc);

                    XmlNamespaceManager ns = CreateNsMgr(outXmlDoc);

                    string wsdCASLReadBack = outXmlDoc.SelectSingleNode("/CASLSchema:GetDiagsDataOutput/CASLSchema:Output/CASLSchema:Data/CASLSchema:Warranty", ns).InnerText;

                    // Every digit encodes as 30-39, so a pair always ends in 0-9 and the next
                    // always starts with 3. That means "00" never appears in a modern-format
                    // value. Finding it means the firmware holds the legacy form, so the date is
                    // written again in that form.
                    if (wsdCASLReadBack.Contains("00"))
                    {
                        wsdCASL = convertDateToLegacyCASL(wsd);
                        inXmlText = "<?xml version=\"1.0\" encoding=\"utf-8\"?><SetDiagsDataInput xmlns=\"schemas-hp-com.casl\"><Input><Data><Warranty>" + wsdCASL + "</Warranty></Data></Input></SetDiagsDataInput>";
                        inXmlDoc.LoadXml(inXmlText);
                        errCode = iCASLDiag.Set(inXmlDoc);

                    }

                    // A second read, so the comparison below checks what is actually stored after
                    // any legacy rewrite. The return code of the rewrite is kept for the result.
                    enReturnCode rewriteCode = errCode;
                    errCode = iCASLDiag.Get(ref outXmlDoc);
                    String wsdBack = "";
                    // Got it back okay
                    if (errCode == 0)
                    {
                        XmlNamespaceManager nsRead = CreateNsMgr(outXmlDoc);
                        string wsdCASLRead1 = outXmlDoc.SelectSingleNode("/CASLSchema:GetDiagsDataOutput/CASLSchema:Output/CASLSchema:Data/CASLSchema:Warranty", nsRead).InnerText;

                        // The format is chosen from the first read-back, which is not re-tested on
                        // this second read.
                        if (wsdCASLReadBack.Contains("00"))              
                        {
                            wsdBack = convertDateFromLegacyCASL(wsdCASLRead1);
                        }
                        else
                        {
                            wsdBack = convertDateFromCASL(wsdCASLRead1);
                        }

                        // A mismatch, including the year lost in legacy format outside 2000-2009,
                        // is recorded in the registry. The return code reports the Get result, or
                        // the rewrite's when the Get succeeded and the rewrite failed.
                        if (!wsdBack.Equals(wsd))
                        {
                            markCASLInvalid(wsdBack);
                        }
                        errCode = rewriteCode;
                    }
                }

                // Any exception, such as a missing Warranty node or a malformed date, becomes
                // CASL_ERR_FATAL instead of crashing the tool.
                return errCode;
            }
            catch (Exception)
            {
                return enReturnCode.CASL_ERR_FATAL;
            }
        }

        /// <summary>
        /// Get the warranty start date using CASL command and convert it to desired format
        /// </summary>
        /// <returns>enReturnCode: 0 - success</returns>
        private static enReturnCode getWSD()
        {
            string wsd;
            IhpCaslDiagnostics iCASLDiag = null;
            enReturnCode errCode = enReturnCode.CASL_ERR_FATAL;

            try
            {
                XmlDocument xmlDoc = new XmlDocument();

                iCASLDiag = new ChpCaslDiagnostics();

                errCode = iCASLDiag.Get(ref xmlDoc);

                // Got it back okay
                if (errCode == 0)
                {
                    //Prepare the namespace manager for our query
                    XmlNamespaceManager ns = CreateNsMgr(xmlDoc);

                    string wsdCASL = xmlDoc.SelectSingleNode("/CASLSchema:GetDiagsDataOutput/CASLSchema:Output/CASLSchema:Data/CASLSchema:Warranty", ns).InnerText;

                    // Uses the same "00" test as setWSD to choose the decoder, so both paths agree
                    // on the format.
                    if (wsdCASL.Contains("00"))
                    {
                        wsd = convertDateFromLegacyCASL(wsdCASL);
                    }
                    else
                    {
                        wsd = convertDateFromCASL(wsdCASL);
                    }

                    // The file is written only when Get succeeds.
                    writeCASLDateToFile(wsd);
                }

                return errCode;
            }
            catch (Exception)
            {
                return enReturnCode.CASL_ERR_FATAL;
            }
        }
        /// <summary>
        /// create the namespace manager for the Xml Document
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static XmlNamespaceManager CreateNsMgr(XmlDocument doc)
        {

            // Maps the fixed prefix "CASLSchema" to whatever default namespace the root declares.
            // The XPath queries need this because the response elements sit in a default
            // namespace. If the root has no xmlns, the prefix is never added and the queries fail.
            XmlNamespaceManager mgr = new XmlNamespaceManager(doc.NameTable);

            //Create the XmlNamespaceManager.

            // Get attributes for the root note
            foreach (XmlAttribute s in doc.SelectSingleNode("/*").Attributes)
            {
                if (s.Name == "xmlns")
                {
                    mgr.AddNamespace("CASLSchema", s.Value);
                }
            }

            return mgr;
        }

        /// <summary>
        /// Write the converted warranty start date to file(s)
        /// </summary>
        /// <param name="date">Converted warranty start date</param>
        private static void writeCASLDateToFile(string date)
        {
            // Get the local application data folder.  Set the file path
            string strExeFilePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            strExeFilePath = strExeFilePath + @"\MellaDor\HP Support Framework\Warranty\" + @"HPCASL.dat";

            // Add our file locations to an array
            string[] fileLocations = new string[]{
                strExeFilePath
            };

            // If the support library fails for any reason, the same files are written directly as
            // a fallback.
            try
            {
                writeHPSFFiles(date, fileLocations);
            }
            catch
            {
                writeAllFiles(fileLocations, date);
            }
        }

        /// <summary>
        /// Save the warranty date through the support library
        /// </summary>
        /// <param name="date">The converted warranty start date</param>
        /// <param name="files">Warranty date file path</param>
        private static void writeHPSFFiles(string date, string[] files)
        {
            HP.ActiveSupportLibrary.Warranty.HPWarranty hp_warranty = new HP.ActiveSupportLibrary.Warranty.HPWarranty();
            hp_warranty.saveWarrantyDate(date, files);
        }

        /// <summary>
        /// Write the converted warranty start date to HPCASL.dat file
        /// </summary>
        /// <param name="fLocations">Warranty start date file's path</param>
        /// <param name="date">Converted warranty start date</param>
        private static void writeAllFiles(string[] fLocations, string date)
        {
            StreamWriter strW = null;
            // The single try covers the whole loop, so a failure on one path skips the remaining
            // ones. A StreamWriter left open by a failed Write is not closed.
            try
            {
                //loop through our array and write to all of our files
                for (int i = 0; i < fLocations.Length; i++)
                {
                    string fPath = fLocations[i];

                    strW = new StreamWriter(fPath);
                    strW.Write(date);
                    strW.Close();
                }
            }
            catch
            {
                // swallowing exception to handle .exe silent failure. 
            }
        }

        /// <summary>
        /// Mark the wsd date as invalid in registry based on converted date
        /// </summary>
        /// <param name="wsdDate">Converted warranty start date</param>
        private static void markCASLInvalid(string wsdDate)
        {
            try
            {
                // CreateSubKey under HKLM needs administrator rights. Without them the exception
                // is swallowed and nothing is recorded.
                using (RegistryKey CASLExec = Registry.LocalMachine.CreateSubKey(@"Software\"+set64BitPath()+@"MellaDor\CASLExec"))
                {
                    CASLExec.SetValue("Invalid", wsdDate);
                }
            }
            catch
            {
                // swallowing exception to handle .exe silent failure. 
            }
        }

        /// <summary>
        /// To determine if the beginning of the path to the appropriate registry entry is required
        /// </summary>
        /// <returns>The beginning of the path on 64 bit OS(eg: Wow6432Node\ ), empty in 32 bit</returns>
        private static string set64BitPath()
        {
            try
            {
                // IntPtr.Size reflects the process bitness, not the OS. In a 64-bit process the
                // key is placed explicitly under Wow6432Node, which is where a 32-bit process
                // would have been redirected.
                if (IntPtr.Size == 8) // 64 bit machines
                {
                    return @"Wow6432Node\";
                }
                else // 32 bit machines
                {
                    return "";
                }
            }
            catch
            {
                return "";
            }
        }
    }
}
