using System;

namespace Configurator
{
    /// <summary>
    /// One warranty of the computer, as the warranty box lists it.
    /// </summary>
    public class WarrantyProperties
    {
        /// <summary>Title of the warranty.</summary>
        public string TitleWar { get; set; }

        /// <summary>When the warranty expires.</summary>
        public string Expiration { get; set; }
    }
}
