using System;

namespace Configurator
{
    /// <summary>
    /// The Troubleshoot section of the product configuration.
    /// </summary>
    public class Troubleshoot
    {
    }
}
