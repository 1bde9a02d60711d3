/*
 * Holds the state of a cursor-following hint: its position, a prompt text and an icon. The icon
 * geometry is looked up as an application resource. When a show state is passed, the icon's
 * visibility starts from that state's ShouldShow flag and follows it through the change event.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Dalvator.Properties;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Dalvator
{
    public partial class SelectionHintObjectVM : FloatingObjectVM
    {
        [ObservableProperty]
        private Point point;

        [ObservableProperty]
        private string text = Resources.SelectArea;

        [ObservableProperty]
        private Geometry image;

        [ObservableProperty]
        private bool imageVisible = true;

        public SelectionHintObjectVM(OverlayWindowVM overlayWindowVM, string imageResourceKey, ScreenshotEditorShowState screenshotEditorShowState = null) : base(overlayWindowVM)
        {
            Image = (Geometry)Application.Current.FindResource(imageResourceKey);
            FloatingCursor = Cursors.Cross;
            // Without a show state the icon stays visible, since ImageVisible starts as true.
            if(screenshotEditorShowState != null)
            {
                ImageVisible = screenshotEditorShowState.ShouldShow;
                screenshotEditorShowState.ShouldShowChanged += ScreenshotEditorShowState_ShouldShowChanged;
            }
        }

        private void ScreenshotEditorShowState_ShouldShowChanged(object sender, System.EventArgs e)
        {
            ImageVisible = (sender as ScreenshotEditorShowState).ShouldShow;
        }

        protected override void MoveInFloatingMode(Point mousePosition) => Point = mousePosition;
    }
}
