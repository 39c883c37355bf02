using System;
using System.Collections.Generic;

namespace Configurator
{
    /// <summary>
    /// The ServiceProperties section of the product configuration.
    /// </summary>
    public class ServiceProperties
    {
        /// <summary>Name of the service, e.g. "HPRemote_voice".</summary>
        public string ServiceName { get; set; }

        /// <summary>Name shown for the service.</summary>
        public string DisplayName { get; set; }

        /// <summary>Description shown for the service.</summary>
        public string Description { get; set; }

        /// <summary>Kind of contact: "1" phone, "2" remote chat, "3" remote phone, below "10" web or other, from "10" self-help.</summary>
        public string Type { get; set; }

        /// <summary>"com" for the commercial queue.</summary>
        public string Queue { get; set; }

        /// <summary>"1" when the service needs the internet.</summary>
        public string Internet { get; set; }

        /// <summary>Address, page or program the service opens.</summary>
        public string Command { get; set; }

        /// <summary>Address of the remote assistance server.</summary>
        public string RAServiceURL { get; set; }

        /// <summary>Country of the service.</summary>
        public string CountryCode { get; set; }

        /// <summary>Days the service is open.</summary>
        public string Day { get; set; }

        /// <summary>Hours the service is open.</summary>
        public string Time { get; set; }

        /// <summary>Phone numbers of the service.</summary>
        public List<string> Phones { get; set; }
    }
}
