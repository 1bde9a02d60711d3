/*
 * Once loaded, the number view passes its MainElement to the bound VisualObjectVM's OnViewReady.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dalvator
{
    public partial class NumberObject : UserControl
    {
        public NumberObject() => InitializeComponent();

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as VisualObjectVM).OnViewReady(MainElement);
        }
    }
}
