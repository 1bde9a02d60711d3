namespace Dalvator
{
	/// <summary>
	/// Interaction logic for ScreenshotEditingAiWindow.xaml
	/// </summary>
	public partial class ScreenshotEditingAiWindow : PanelWindow
	{
		/// <summary>
		/// Code-behind only loads the XAML.
		/// </summary>
		public ScreenshotEditingAiWindow()
		{
			InitializeComponent();
		}
	}
}
