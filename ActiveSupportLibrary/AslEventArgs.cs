using System;

namespace HP.ActiveSupportLibrary
{
    /// <summary>
    /// Data of a change that the support library reports.
    /// </summary>
    public class AslEventArgs : EventArgs
    {
    }
}
