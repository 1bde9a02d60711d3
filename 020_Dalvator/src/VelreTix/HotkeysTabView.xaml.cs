/*
 * Code-behind for the hotkeys tab; it only loads the XAML, and the extra namespaces are not used
 * here.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Interop;
using Common;

namespace VelreTix
{
    public partial class HotkeysTabView : UserControl
    {
        public HotkeysTabView()
        {
            InitializeComponent();
        }
    }
}
