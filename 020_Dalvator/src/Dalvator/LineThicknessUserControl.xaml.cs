/*
 * Code-behind for the line thickness control; it only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dalvator;

public partial class LineThicknessUserControl : UserControl {
	public LineThicknessUserControl() {
		InitializeComponent();
	}
}
