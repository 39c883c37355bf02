using System;

namespace HP.ActiveSupportLibrary
{
    /// <summary>
    /// Result of the battery check for one battery.
    /// </summary>
    public class BCResults
    {
    }
}
