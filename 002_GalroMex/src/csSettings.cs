using System;

namespace GalroMex
{
    /// <summary>
    /// Settings, paths, translations and system checks of the assistant.
    /// </summary>
    public class csSettings
    {
    }
}
