/*
 * Code-behind for the ucScanProgress user control; its constructor only loads the XAML-defined
 * layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace GalroMex.Controls
{
    public partial class ucScanProgress : UserControl
    {
        public ucScanProgress()
        {
            InitializeComponent();
        }
    }
}
