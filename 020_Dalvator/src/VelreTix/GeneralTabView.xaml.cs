/*
 * Code-behind for the general tab; it only loads the XAML.
 */
using System.Windows.Controls;

namespace VelreTix
{
    public partial class GeneralTabView : UserControl
    {
        public GeneralTabView()
        {
            InitializeComponent();
        }
    }
}
