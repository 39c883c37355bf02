using System;
using System.Collections;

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
            throw new NotImplementedException();
        }

        /// <summary>
        /// The warranties of the computer, as Configurator.WarrantyProperties.
        /// </summary>
        public ArrayList getWarrantyBoxServices()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Path of the disclaimer text file of a contact service in a country.
        /// </summary>
        public string loadDiscFilename(string serviceName, string countryCode)
        {
            throw new NotImplementedException();
        }
    }
}
