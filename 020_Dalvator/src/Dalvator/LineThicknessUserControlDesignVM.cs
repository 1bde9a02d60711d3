/*
 * Fixed design-time values, thickness 20 and blue, for binding the line thickness control in the
 * designer.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Dalvator;

public partial class LineThicknessUserControlDesignVM : LocalizableObservableObject {
	[ObservableProperty]
	private double selectedLineThickness = 20;

	[ObservableProperty]
	private System.Windows.Media.Color selectedColor = System.Windows.Media.Colors.Blue;
}
