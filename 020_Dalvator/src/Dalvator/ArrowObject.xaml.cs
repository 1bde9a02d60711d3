/*
 * Once loaded, hands MainElement to OnViewReady; the DataContext must already be a VisualObjectVM.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dalvator;

public partial class ArrowObject : UserControl {
  public ArrowObject() {
    InitializeComponent();
  }

  private void UserControl_Loaded(object sender, RoutedEventArgs e) {
    (DataContext as VisualObjectVM)!.OnViewReady(MainElement);
  }
}
