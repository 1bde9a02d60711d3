/*
 * Builds a sample overlay view-model for design-time previews, with a fixed frame rectangle, scale
 * factor 1 and a hidden off-screen window as its visual.
 */
using System.Windows;
using System.Windows.Media;
using Microsoft.Extensions.DependencyInjection;

namespace Dalvator;

public class OverlayWindowVMDesignFactory : DesignFactory<OverlayWindowVM>
{
    public override OverlayWindowVM Create(IServiceProvider sp)
    {
        return new OverlayWindowVM(new OverlayWindowStateManager(), new AreaSelectionManager(), GetVisual(), 1, default, null)
        {
            FrameRect = new Rect(20, 30, 139, 49),
        };
    }

    private static Visual GetVisual()
    {
        Window w = new Window
            { Width = 1, Height = 1, Left = -10_000, Top = -10_000 };
        // Showing and then hiding the window creates its native window without leaving it visible.
        w.Show();
        w.Hide();
        return w;
    }
}
