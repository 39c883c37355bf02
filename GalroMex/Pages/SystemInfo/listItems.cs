/*
 * Builds the rows for a network adapter list. ListItems enumerates the machine's network
 * interfaces once, in its constructor, and keeps one ListItem for each wired, mobile broadband,
 * Bluetooth or wireless adapter. The rows are exposed read-only through ItemList. Each row holds
 * the adapter description, a translated type label, and either the connection name or a translated
 * not-connected text.
 */
namespace GalroMex.Pages.SystemInfo
{
    using System.Collections.Generic;

    public class ListItem
    {
        // private members which are exposed through public properties
        string _Device;
        string _Status;
        string _Type;

        // constructor
        public ListItem(string _status,
                        string _type,
                        string _device)
        {
            // The arguments arrive as status, type, device, which differs from the order of the
            // fields above.
            _Status = _status;
            _Type = _type;
            _Device = _device;
        }

        // Public Access properties (getter/setters)    
        public string Device
        {
            get { return _Device; }
            set { _Device = value; }
        }

        public string Status
        {
            get { return _Status; }
            set { _Status = value; }
        }

        public string Type
        {
            get { return _Type; }
            set { _Type = value; }
        }
    }

    public class ListItems
    {
        List<ListItem> itemList = new List<ListItem>();

        public ListItems()
        {
            try
            {
                csSettings SFSettings = new csSettings();
                System.Net.NetworkInformation.NetworkInterface[] nic = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
                string nicDesc = "";
                string nicType = "";
                string nicStatus = "";

                // The three strings are reused across iterations, but every adapter that is shown
                // sets all three first, so no value carries over from an earlier one.
                foreach (System.Net.NetworkInformation.NetworkInterface ni in nic)
                {
                    bool showNic = false;

                    // Loopback and tunnel adapters are skipped, and so is every type other than
                    // Ethernet and wireless.
                    if (ni.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Loopback && ni.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Tunnel)
                    {
                        if (ni.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Ethernet)
                        {
                            // Ethernet-type adapters are split by their lower-cased description:
                            // mobile broadband is tested first, then Bluetooth, and anything else
                            // counts as wired LAN.
                            nicDesc = ni.Description;
                            showNic = true;

                            // Ugly, but we don't get back any specific wired/wireless type
                            if (nicDesc.ToLower().Contains("mobile broadband"))
                            {
                                nicType = SFSettings.getResourceTranslation("TS_WWAN");
                            }
                            else if (nicDesc.ToLower().Contains("bluetooth"))
                            {
                                nicType = "Bluetooth";
                            }
                            else
                            {
                                nicType = SFSettings.getResourceTranslation("TS_WiredLAN");
                            }

                            // An adapter that is up shows its connection name in the status
                            // column; any other state shows the translated not-connected text.
                            if (ni.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up)
                            {
                                nicStatus = ni.Name;
                            }
                            else
                            {
                                nicStatus = SFSettings.getResourceTranslation("TS_NotConnected");
                            }
                        }
                        else if (ni.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Wireless80211)
                        {
                            showNic = true;
                            nicDesc = ni.Description;
                            nicType = SFSettings.getResourceTranslation("TS_WLAN");

                            if (ni.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up)
                            {
                                nicStatus = ni.Name;
                            }
                            else
                            {
                                nicStatus = SFSettings.getResourceTranslation("TS_NotConnected");
                            }
                        }
                    }

                    if (showNic)
                    {
                        itemList.Add(new ListItem(nicStatus, nicType, nicDesc));
                    }
                }
            }
            catch (System.Exception ex)
            {
                // A failure during enumeration shows the message and keeps any rows already added.
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        public IEnumerable<ListItem> ItemList
        {
            // Returns the list itself rather than a copy.
            get { return itemList; }
        }
    }
}
