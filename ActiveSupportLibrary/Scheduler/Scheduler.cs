using System;

namespace HP.ActiveSupportLibrary.Scheduler
{
    /// <summary>
    /// Creates, starts and removes the scheduled tasks of the assistant.
    /// </summary>
    public class Scheduler
    {
    }
}
