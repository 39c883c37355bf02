using System;

namespace Configurator
{
    /// <summary>
    /// The ServiceProperties section of the product configuration.
    /// </summary>
    public class ServiceProperties
    {
    }
}
