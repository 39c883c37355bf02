using System;

namespace HP.ActiveSupportLibrary
{
    /// <summary>
    /// Front door of the support library: the system services that the assistant asks for.
    /// </summary>
    public class ActiveSupportLibrary : Scheduler.Scheduler
    {
    }
}
