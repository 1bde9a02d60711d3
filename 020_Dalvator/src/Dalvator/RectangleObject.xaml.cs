/*
 * Code-behind for the rectangle view; once it has loaded, it passes MainElement to the bound view
 * model's OnViewReady.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dalvator
{
    public partial class RectangleObject : UserControl
    {
        public RectangleObject()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as VisualObjectVM).OnViewReady(MainElement);
        }
    } 
}
