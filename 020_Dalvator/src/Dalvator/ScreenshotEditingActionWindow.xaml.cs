/*
 * Event arguments carrying the editing action a user picked, plus the code-behind of the panel
 * window listing those actions, which only loads its XAML.
 */
using System;

namespace Dalvator
{
    public class ScreenshotEditingActionSelectedEventArgs : EventArgs
	{
        public ScreenshotEditingAction Action { get; }

		public ScreenshotEditingActionSelectedEventArgs(ScreenshotEditingAction action)
		{
			Action = action;
		}
	}

	/// <summary>
	/// Interaction logic for ScreenshotEditingActionWindow.xaml
	/// </summary>
	public partial class ScreenshotEditingActionWindow : PanelWindow
	{
		public ScreenshotEditingActionWindow()
		{
			InitializeComponent();
		}
    }
}
