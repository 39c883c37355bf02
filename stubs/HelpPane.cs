// Stand-in for HelpPane, the Windows Help Pane (a host component of Windows, not rebuilt here).
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace HelpPane
{
    /// <summary>
    /// Requests to the Windows Help Pane.
    /// </summary>
    public interface HxHelpPane
    {
        void DisplayTask(string url);
        void DisplaySearchResults(string searchQuery);
    }

    /// <summary>
    /// Hands requests to the system's help viewer (HelpPane.exe) instead of its COM server; a
    /// request that cannot be handed on is written to the trace, and no results are made up.
    /// </summary>
    public class HxHelpPaneClass : HxHelpPane
    {
        /// <summary>
        /// Opens the mshelp:// topic in the help viewer.
        /// </summary>
        public void DisplayTask(string url)
        {
            start("\"" + url + "\"", url);
        }

        /// <summary>
        /// Opens the help viewer's search results for the query.
        /// </summary>
        public void DisplaySearchResults(string searchQuery)
        {
            DisplayTask("mshelp://windows/?search=" + Uri.EscapeDataString(searchQuery));
        }

        private static void start(string arguments, string request)
        {
            try
            {
                Process.Start("HelpPane.exe", arguments);
            }
            catch (Win32Exception e)
            {
                Trace.WriteLine("Help Pane not available for " + request + ": " + e.Message);
            }
        }
    }
}
