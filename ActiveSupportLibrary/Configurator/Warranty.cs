using System;

namespace Configurator
{
    /// <summary>
    /// The Warranty section of the product configuration.
    /// </summary>
    public class Warranty
    {
    }
}
