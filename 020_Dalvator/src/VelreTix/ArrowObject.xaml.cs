/*
 * Code-behind for the arrow view: once it is loaded, it passes its MainElement to the
 * VisualObjectVM in its DataContext through OnViewReady.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelreTix
{
    /// <summary>
    /// Interaction logic for ArrowObject.xaml
    /// </summary>
    public partial class ArrowObject : UserControl
    {
        public ArrowObject()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as VisualObjectVM).OnViewReady(MainElement);
        }
    }
}
