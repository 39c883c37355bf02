using System;

namespace HP.ActiveSupportLibrary
{
    /// <summary>
    /// Identity of this computer as the system inventory holds it.
    /// </summary>
    public class HPSystemInformation
    {
    }
}
