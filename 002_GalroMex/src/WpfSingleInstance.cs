using System;

namespace GalroMex
{
    /// <summary>
    /// Keeps one running copy of the assistant.
    /// </summary>
    public static class WpfSingleInstance
    {
    }
}
