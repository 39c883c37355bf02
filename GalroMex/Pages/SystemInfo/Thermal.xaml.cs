/*
 * Fills a system-information panel with power-category health and resource controls and reports
 * through hasSubItems whether either of them has content. The constructor replaces the children of
 * the two stack panels with those controls and then hides the thermal border. setThermalStatus
 * reads a fan status and a thermal-zone temperature through WMI into two text blocks, and any
 * error it meets is swallowed.
 */
using GalroMex.Controls;
using System.Windows;
using System.Windows.Controls;
using HP.ActiveSupportLibrary;
using System.Management;

namespace GalroMex.Pages.SystemInfo
{
	/// <summary>
	/// Description for Thermal .
	/// </summary>
	public partial class Thermal : System.Windows.Controls.DockPanel
	{
        /// <summary>
        /// True once the health control reports actions or the resource control reports resources;
        /// it stays false when both are empty.
        /// </summary>
        internal bool hasSubItems = false;

        private csSettings SFSettings = new csSettings();
        
		public Thermal()
		{
            InitializeComponent();

            hasSubItems = false;

            // Clearing first leaves each stack panel with exactly one category control.
            spHealth.Children.Clear();
            ucCategoryHealth subsectionHealth = new ucCategoryHealth(HP.ActiveSupportLibrary.Issues.SupportCategories.Power);
            spHealth.Children.Add(subsectionHealth);
            if (subsectionHealth.bHasActions)
            {
                hasSubItems = true;
            }

            spResources.Children.Clear();
            ucCategoryResource subsectionResource = new ucCategoryResource(HP.ActiveSupportLibrary.Issues.SupportCategories.Power);
            spResources.Children.Add(subsectionResource);
            if (subsectionResource.bHasResources)
            {
                hasSubItems = true;
            }

            // The thermal readings border is always collapsed here, and setThermalStatus is never
            // called.
            brdThermal.Visibility = Visibility.Collapsed;
		}

        private void DockPanel_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void setThermalStatus()
        {
            try
            {
                ManagementObjectSearcher fanSearch = new ManagementObjectSearcher(@"root\cimv2", "Select * from Win32_Fan");
                string sFanStatus = "";
                // With several fans, the last one that has a StatusInfo value decides the text; a
                // fan without one leaves the previous text in place.
                foreach (ManagementObject queryObj in fanSearch.Get())
                {
                    if (queryObj["StatusInfo"] != null)
                    {
                        ushort fanStatus = (ushort)queryObj["StatusInfo"];
                        // Code 3 shows as Enabled and 4 as Disabled; any other value shows as
                        // Unknown.
                        if (fanStatus == 3)
                        {
                            sFanStatus = "Enabled";
                        }
                        else if (fanStatus == 4)
                        {
                            sFanStatus = "Disabled";
                        }
                        else
                        {
                            sFanStatus = "Unknown";
                        }
                    }
                }
                fanSearch.Dispose();

                txtFan.Text = sFanStatus;

                //get value from TempSensor
                string sTempReading = "";
                {
                    ManagementObjectSearcher tempSearch = new ManagementObjectSearcher(@"root\WMI",
                                                               "select * from MSAcpi_ThermalZoneTemperature");
                    // Only the last thermal zone's reading is kept, written as the raw number
                    // without conversion or units.
                    foreach (ManagementObject oReturn in tempSearch.Get())
                    {
                        uint temp = (uint)oReturn.Properties["CurrentTemperature"].Value;
                        sTempReading = temp.ToString();
                    }
                    txtSystem.Text = sTempReading;
                }
            }
            catch
            {
            }
        }
	}
}
