using System;
using System.IO;

namespace HP.ActiveSupportLibrary.Warranty
{
    /// <summary>
    /// Keeps the warranty start date that the tools read from the firmware.
    /// </summary>
    public class HPWarranty
    {
        /// <summary>
        /// The file where CASLExec keeps the warranty start date (yyyyMMdd) for the assistant.
        /// </summary>
        public static readonly string WarrantyDateFile = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\MellaDor\HP Support Framework\Warranty\HPCASL.dat";

        /// <summary>
        /// Write the warranty start date into each of the given files, creating missing folders
        /// </summary>
        /// <param name="date">Warranty start date(eg: 20130321)</param>
        /// <param name="files">Paths of the warranty date files</param>
        public void saveWarrantyDate(string date, string[] files)
        {
            foreach (string file in files)
            {
                string folder = Path.GetDirectoryName(file);
                if (!String.IsNullOrEmpty(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                File.WriteAllText(file, date);
            }
        }
    }
}
