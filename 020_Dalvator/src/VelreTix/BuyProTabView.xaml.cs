/*
 * Code-behind for the Buy Pro tab; it only loads the XAML.
 */
using System.Windows.Controls;

namespace VelreTix
{
    public partial class BuyProTabView : UserControl
    {
        public BuyProTabView()
        {
            InitializeComponent();
        }
    }
}
