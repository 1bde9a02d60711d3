/*
 * Code-behind for the screenshots tab; it only loads the XAML.
 */
using System.Windows.Controls;

namespace VelreTix
{
    public partial class ScreenshotsTabView : UserControl
    {
        public ScreenshotsTabView()
        {
            InitializeComponent();
        }
    }
}
