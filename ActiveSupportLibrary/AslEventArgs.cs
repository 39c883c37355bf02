using System;

namespace HP.ActiveSupportLibrary
{
    /// <summary>
    /// Handles a change of status that the support library reports.
    /// </summary>
    public delegate void ASLApplication_StatusChange(object sender, AslEventArgs e);

    /// <summary>
    /// Data of a change that the support library reports.
    /// </summary>
    public class AslEventArgs : EventArgs
    {
    }
}
