/*
 * A PanelWindow subclass whose constructor only loads its XAML-defined layout.
 */
using VelreTix.Base.UI.Controls;

namespace VelreTix
{
	public partial class ScrollingCaptureStartWindow : PanelWindow
	{
		public ScrollingCaptureStartWindow()
		{
			this.InitializeComponent();
		}
	}
}
