/*
 * Queries WMI's Win32_PointingDevice class once, inside the MouseItems constructor. Each returned
 * device becomes a MouseItem that holds its name and button count as text. The list is filled only
 * there and is exposed as an enumerable through MouseList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Management;

namespace GalroMex.Classes.SystemInfo
{
    public class MouseItem
    {
        // Member Variables
        private String displayName;
        private String numberButtons;

        // Property Functions
        public String DisplayName
        {
            get { return displayName; }
            set { displayName = value; }
        }

        public String NumberButtons
        {
            get { return numberButtons; }
            set { numberButtons = value; }
        }

        // Constructor
        public MouseItem(String displayName, String numberButtons)
        {
            this.displayName = displayName;
            this.numberButtons = numberButtons;
        }
    }

    public class MouseItems
    {
        private List<MouseItem> mouseList;

        public IEnumerable<MouseItem> MouseList { get { return mouseList; } }

        public MouseItems()
        {
            mouseList = new List<MouseItem>();

            try
            {
                // Both values fall back to an empty string when a device reports null for the
                // property, so a MouseItem built here never holds null.
                String Name = "", NumberOfButtons = "";
                StringBuilder sBuilder = new StringBuilder();

                using (ManagementObjectSearcher Finder = new ManagementObjectSearcher("Select * from Win32_PointingDevice"))
                using (ManagementObjectCollection Devices = Finder.Get())
                {
                    foreach (ManagementObject Device in Devices)
                    {
                        if (Device["Name"] != null)
                            Name = Device["Name"].ToString();

                        if (Device["NumberOfButtons"] != null)
                            NumberOfButtons = Device["NumberOfButtons"].ToString();

                        mouseList.Add(new MouseItem(Name, NumberOfButtons));
                        // Resetting here stops one device's values from carrying over to a
                        // following device that lacks the property.
                        Name = ""; NumberOfButtons = "";
                    }
                }
            }
            catch { }
        }
    }
}
