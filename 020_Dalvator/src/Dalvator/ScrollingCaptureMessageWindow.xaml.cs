/*
 * Panel window showing a text message set through SetMessage; it overrides ExcludeFromCapture to
 * return true.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dalvator
{
	public partial class ScrollingCaptureMessageWindow : PanelWindow
	{
		protected override bool ExcludeFromCapture => true;

		public ScrollingCaptureMessageWindow()
		{
			InitializeComponent();
		}

		public void SetMessage(string message)
		{
			Message.Text = message;
		}
	}
}
