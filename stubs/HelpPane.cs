// Stand-in for HelpPane, the Windows Help Pane (a host component of Windows, not rebuilt here).
using System;

namespace HelpPane
{
    public interface HxHelpPane
    {
    }

    public class HxHelpPaneClass : HxHelpPane
    {
    }
}
