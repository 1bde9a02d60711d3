namespace Dalvator
{
	/// <summary>
	/// Interaction logic for ScreenshotEditingDrawingWindow.xaml
	/// </summary>
	public partial class ScreenshotEditingDrawingWindow : PanelWindow
	{
		/// <summary>
		/// Code-behind only loads the XAML.
		/// </summary>
		public ScreenshotEditingDrawingWindow()
		{
			InitializeComponent();
		}
	}
}
