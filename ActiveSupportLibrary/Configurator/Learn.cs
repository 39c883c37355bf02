using System;

namespace Configurator
{
    /// <summary>
    /// The Learn section of the product configuration.
    /// </summary>
    public class Learn
    {
        /// <summary>Name of the troubleshoot resource that gives more information.</summary>
        public string MoreInfo { get; set; }
    }
}
