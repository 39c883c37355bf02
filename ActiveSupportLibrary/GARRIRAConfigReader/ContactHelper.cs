using System;

namespace GARRIRAConfigReader
{
    /// <summary>
    /// Reads the contact services of the product configuration file.
    /// </summary>
    public class ContactHelper
    {
    }
}
