using System;

namespace HP.ActiveSupportLibrary
{
    /// <summary>
    /// Identity of this computer as the system inventory holds it.
    /// </summary>
    public class HPSystemInformation
    {
        /// <summary>
        /// Product family (series) of this computer.
        /// </summary>
        public string PsgProductFamily { get; set; }

        /// <summary>
        /// Marketing name of the product.
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// Product number (SKU), possibly with a "#" localization suffix.
        /// </summary>
        public string ProductNumber { get; set; }

        /// <summary>
        /// Serial number of this computer.
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Model of this computer.
        /// </summary>
        public string ComputerModel { get; set; }
    }
}
