/*
 * Constructing the warmer runs a one-time warm-up. It first shows and hides an invisible 1-by-1
 * window. It then builds, shows or lays out, and force-closes an overlay window, a drawing window
 * and an action window, each with a view model. Finally it loads three assemblies ahead of time.
 */
using AudioVideoCore;
using System.Reflection;
using System.Windows;

namespace Dalvator
{
    public class WpfWarmer
    {
        public WpfWarmer()
        {
            // Fully transparent, borderless, kept off the taskbar and not activated, so showing it
            // neither appears on screen nor steals focus.
            var window = new Window
            {
                Width = 1,
                Height = 1,
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true,
                Opacity = 0,
                ShowInTaskbar = false,
                ShowActivated = false
            };
            window.Show();
            window.Hide();

            // A 1-by-1 size used for the shared-memory image, which is disposed when the block
            // ends.
            var sourceLogicalSize = new System.Drawing.Rectangle(0, 0, 1, 1);

            using (var image = new SharedMemoryRawImage(new ImageFormat(sourceLogicalSize.Size, PixelFormat.BGRX)))
            {
                var overlayWindow = new OverlayWindow(false);
                // Built with placeholder arguments: a scale of 1, an empty size and null.
                var overlayVM = new OverlayWindowVM(
                    new OverlayWindowStateManager(),
                    new AreaSelectionManager(),
                    overlayWindow,
                    1,
                    new Size(),
                    null);
                overlayWindow.DataContext = overlayVM;
                overlayWindow.Show();
                overlayWindow.UpdateLayout();
                overlayWindow.ForceClose();

                // Unlike the overlay, the drawing and action windows are never shown; layout is
                // forced on them directly and then they are closed.
                var drawingWindow = new ScreenshotEditingDrawingWindow();
                var drawingWindowVM = new DrawingWindowVM(
                    new OverlayWindowStateManager(),
                    new UndoManager(null),
                    DrawingWindowVM.AllTools);
                drawingWindow.DataContext = drawingWindowVM;
                drawingWindow.EnsureLayoutUpdated();
                drawingWindow.ForceClose();

                var actionWindow = new ScreenshotEditingActionWindow();
                var actionWindowVM = new ScreenshotEditingActionWindowVM();
                actionWindow.DataContext = actionWindowVM;
                actionWindow.EnsureLayoutUpdated();
                actionWindow.ForceClose();

                // It would stutter the start of a video if we load this in the middle
                Assembly.Load("VideoModuleContract");
                Assembly.Load("System.Numerics.Vectors");
                Assembly.Load("Polly.Extensions.Http");
            }
        }
    }
}
