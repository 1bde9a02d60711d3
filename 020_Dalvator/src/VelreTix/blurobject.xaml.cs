/*
 * On load, the blur view gives its MainElement to the bound VisualObjectVM via OnViewReady.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelreTix
{
    public partial class BlurObject : UserControl
    {
        public BlurObject() => InitializeComponent();

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as VisualObjectVM).OnViewReady(MainElement);
        }
    }
}
