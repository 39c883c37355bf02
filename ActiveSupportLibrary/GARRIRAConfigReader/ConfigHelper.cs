using System;

namespace GARRIRAConfigReader
{
    /// <summary>
    /// Reads the product configuration file.
    /// </summary>
    public class ConfigHelper
    {
    }
}
