/*
 * Reads contact services, warranty entries and disclaimer paths from the configuration XML. Each
 * public method does its XML work inside a callback given to ConfigHelper.read and returns what
 * that callback returns. getContactServices and loadDiscFilename both locate a Contacts/Country
 * entry through findCountry. The first takes the country from the stored "Country" setting; the
 * second takes the code as an argument, normally a ServiceProperties.CountryCode produced by the
 * first. Warranty expirations are derived from a start date read from a file and each entry's
 * Months attribute.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Xml;
using HP.ActiveSupportLibrary;

namespace GARRIRAConfigReader
{
    /// <summary>
    /// Reads the contact services of the product configuration file.
    /// </summary>
    public class ContactHelper
    {
        /// <summary>
        /// The contact services of the current country, as Configurator.ServiceProperties.
        /// </summary>
        public ArrayList getContactServices()
        {
            // The setting is read once, before the callback runs, so a country change made later
            // affects only the next call.
            string country = ActiveSupportLibrary.readSetting(ActiveSupportLibrary.SettingsKey, "Country", "");
            return ConfigHelper.read(doc =>
            {
                ArrayList services = new ArrayList();
                XmlNode countryNode = findCountry(doc, country);
                // An unknown country gives an empty list, never null, so callers can always
                // enumerate the result.
                if (countryNode == null)
                {
                    return services;
                }
                foreach (XmlNode node in countryNode.SelectNodes("Service"))
                {
                    Configurator.ServiceProperties service = new Configurator.ServiceProperties();
                    service.ServiceName = ConfigHelper.attribute(node, "Name");
                    service.DisplayName = ConfigHelper.attribute(node, "DisplayName");
                    service.Description = ConfigHelper.attribute(node, "Description");
                    service.Type = ConfigHelper.attribute(node, "Type");
                    service.Queue = ConfigHelper.attribute(node, "Queue");
                    service.Internet = ConfigHelper.attribute(node, "Internet");
                    service.Command = ConfigHelper.attribute(node, "Command");
                    service.RAServiceURL = ConfigHelper.attribute(node, "RAServiceURL");
                    // The code comes from the enclosing Country element, not from the Service
                    // element, so every service of one country carries the same code.
                    service.CountryCode = ConfigHelper.attribute(countryNode, "Code");
                    service.Day = ConfigHelper.attribute(node, "Day");
                    service.Time = ConfigHelper.attribute(node, "Time");
                    // Phones holds whatever ConfigHelper.children collects from the Phone child
                    // elements.
                    service.Phones = ConfigHelper.children(node, "Phone");
                    services.Add(service);
                }
                return services;
            });
        }

        /// <summary>
        /// The warranties of the computer, as Configurator.WarrantyProperties. Each expires its
        /// configured number of months after the warranty start date; without a start date the
        /// expiration is empty.
        /// </summary>
        public ArrayList getWarrantyBoxServices()
        {
            // While no valid start date is read, start stays MinValue and hasStart stays false,
            // and every expiration is then empty.
            DateTime start = DateTime.MinValue;
            bool hasStart = false;
            try
            {
                // The trimmed file text must be exactly yyyyMMdd, so "20130321" with a trailing
                // newline parses, but "2013-03-21" does not. Any read exception is swallowed, so
                // the warranty list is still built, just without dates.
                hasStart = File.Exists(HP.ActiveSupportLibrary.Warranty.HPWarranty.WarrantyDateFile)
                    && DateTime.TryParseExact(File.ReadAllText(HP.ActiveSupportLibrary.Warranty.HPWarranty.WarrantyDateFile).Trim(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out start);
            }
            catch (Exception)
            {
            }
            return ConfigHelper.read(doc =>
            {
                ArrayList warranties = new ArrayList();
                foreach (XmlNode node in doc.SelectNodes("/Configuration/WarrantyBox/Warranty"))
                {
                    Configurator.WarrantyProperties warranty = new Configurator.WarrantyProperties();
                    warranty.TitleWar = ConfigHelper.attribute(node, "Title");
                    int months;
                    // Worked example: a start of 21 March 2013 with Months "12" gives 21 March
                    // 2014, formatted as a current-culture short date. A non-integer Months gives
                    // "". AddMonths clamps the day, so 31 January plus one month is the last day
                    // of February.
                    warranty.Expiration = hasStart && int.TryParse(ConfigHelper.attribute(node, "Months"), out months)
                        ? start.AddMonths(months).ToShortDateString() : "";
                    warranties.Add(warranty);
                }
                return warranties;
            });
        }

        /// <summary>
        /// Path of the disclaimer text file of a contact service in a country; empty when the
        /// service has none.
        /// </summary>
        public string loadDiscFilename(string serviceName, string countryCode)
        {
            string disclaimer = ConfigHelper.read(doc =>
            {
                XmlNode countryNode = findCountry(doc, countryCode);
                if (countryNode != null)
                {
                    foreach (XmlNode node in countryNode.SelectNodes("Service"))
                    {
                        // Names are compared exactly and case-sensitively, and the first matching
                        // service wins.
                        if (ConfigHelper.attribute(node, "Name") == serviceName)
                        {
                            return ConfigHelper.attribute(node, "Disclaimer");
                        }
                    }
                }
                return "";
            });
            // A non-empty Disclaimer value is combined with AppPath. An empty one is returned as
            // it is, rather than as the bare application folder.
            return disclaimer == "" ? "" : Path.Combine(ActiveSupportLibrary.AppPath, disclaimer);
        }

        /// <summary>
        /// The Contacts entry of a country, its code compared without case; null when there is none.
        /// </summary>
        private static XmlNode findCountry(XmlDocument doc, string country)
        {
            // If two Country entries share a code, ignoring case, the first one in document order
            // is used.
            foreach (XmlNode node in doc.SelectNodes("/Configuration/Contacts/Country"))
            {
                if (string.Equals(ConfigHelper.attribute(node, "Code"), country, StringComparison.OrdinalIgnoreCase))
                {
                    return node;
                }
            }
            return null;
        }
    }
}
