using System;

namespace Configurator
{
    /// <summary>
    /// The Maintain section of the product configuration.
    /// </summary>
    public class Maintain
    {
    }
}
