using System.Windows;
using System.Windows.Controls;

namespace Dalvator;

public partial class OvalObject : UserControl
{
    public OvalObject()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Hands the drawn element to the view model once loaded, so a new object starts drawing.
    /// </summary>
    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        (DataContext as VisualObjectVM)!.OnViewReady(MainElement);
    }
}
