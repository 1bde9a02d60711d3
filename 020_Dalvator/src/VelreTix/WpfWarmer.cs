/*
 * Does one-time warm-up work in its constructor by creating, showing and dismissing the
 * application's window types off-screen. Each window sits a million units to the right, gets a
 * throwaway view model with fresh managers, and is then closed. Overlay and drawing windows are
 * hidden first and closed through ForceClose. A 1x1 32-bit ARGB shared-memory image is created and
 * is disposed at the end of the constructor, and three assemblies are loaded by name.
 */
using System.Drawing;
using System.Reflection;
using System.Windows;
using AudioVideoCore;

namespace VelreTix;

public class WpfWarmer
{
    public WpfWarmer()
    {
        // Warm up main window
        Window warmupWindow = new Window()
        {
            Width = 1,
            Height = 1,
            Left = 1_000_000,
            Top = 1_000_000,
            ShowInTaskbar = false,
            ShowActivated = false,
        };
        warmupWindow.Show();
        warmupWindow.Hide();

        Rectangle rect = new Rectangle(0, 0, 1, 1);

        using SharedMemoryRawImage tinyImage = new(
            new ImageFormat(
                rect.Size,
                PixelFormat.Format32bppArgb
            )
        );

        // Warm up overlay window
        {
            OverlayWindow warmupOverlayWindow = new OverlayWindow(createForVideo: false)
            {
                Width = 1,
                Height = 1,
                Left = 1_000_000,
            };
            OverlayWindowVM warmupOverlayWindowVM = new OverlayWindowVM(new OverlayWindowStateManager(), new AreaSelectionManager(), warmupOverlayWindow, 1.0, null);
            warmupOverlayWindow.DataContext = warmupOverlayWindowVM;
            warmupOverlayWindow.Show();
            warmupOverlayWindow.Hide();
            // ForceClose is needed because OverlayWindow cancels ordinary Close calls, and it
            // starts the fade-out path, whose second close runs after a 120 ms delay.
            warmupOverlayWindow.ForceClose();
        }

        // Warm up drawing window
        {
            ScreenshotEditingDrawingWindow warmupDrawingWindow = new ScreenshotEditingDrawingWindow()
            {
                Left = 1_000_000,
            };
            ScreenshotEditingDrawingWindowVM warmupDrawingWindowVM = new ScreenshotEditingDrawingWindowVM(new OverlayWindowStateManager(), new UndoManager(null));
            warmupDrawingWindow.DataContext = warmupDrawingWindowVM;
            warmupDrawingWindow.Show();
            warmupDrawingWindow.Hide();
            warmupDrawingWindow.ForceClose();
        }

        // Warm up editing window
        {
            ScreenshotEditingActionWindow warmupEditingWindow = new ScreenshotEditingActionWindow()
            {
                Left = 1_000_000,
            };

            ScreenshotEditingActionWindowVM warmupEditingWindowVM = new ScreenshotEditingActionWindowVM();
            warmupEditingWindow.DataContext = warmupEditingWindowVM;
            warmupEditingWindow.Show();
            warmupEditingWindow.ForceClose();
        }

        // Warm up assemblies
        {
            // Assembly.Load throws if any of these names cannot be resolved, and that would abort
            // the constructor.
            Assembly.Load("ScreenRecorderCommon");
            Assembly.Load("System.Numerics.Vectors");
            Assembly.Load("Polly.Extensions.Http");
        }
    }
}
