using System;

namespace Configurator
{
    /// <summary>
    /// The Warranty section of the product configuration.
    /// </summary>
    public class Warranty
    {
        /// <summary>"1" when the warranty button is shown.</summary>
        public string Button { get; set; }
    }
}
