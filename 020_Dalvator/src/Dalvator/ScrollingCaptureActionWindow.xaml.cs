/*
 * Scrolling capture panel window that loads its XAML and overrides ExcludeFromCapture to return
 * true.
 */
namespace Dalvator
{
    public partial class ScrollingCaptureActionWindow : PanelWindow
    {
        protected override bool ExcludeFromCapture => true;

        public ScrollingCaptureActionWindow()
        {
            InitializeComponent();
        }
    }
}
