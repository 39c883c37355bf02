namespace HP.ActiveSupportLibrary.Issues
{
    /// <summary>
    /// Tasks of the support library on update packages and the health-check log.
    /// </summary>
    public interface IssueTasks
    {
        /// <summary>
        /// Gets the update packages of the HP updater, asking for permission when isAdmin.
        /// </summary>
        void getHPUPackages(bool isAdmin);

        /// <summary>
        /// Adds a health-check solution to the solutions log.
        /// </summary>
        void addHCSolutionToLog(string issueId, string date, string attempted, string returnCode, string mode, string title);
    }
}
