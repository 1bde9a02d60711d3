/*
 * Design-time factory returning an OverlayWindowVM with a sample FrameRect, using a hidden
 * offscreen window as its visual.
 */
using System.Windows;
using VelreTix.Log;
using Microsoft.Extensions.Logging;

namespace VelreTix;

public class OverlayWindowVMDesignFactory : DesignFactory<OverlayWindowVM>
{
   public override OverlayWindowVM Create(IServiceProvider sp)
   {
       return new OverlayWindowVM(new OverlayWindowStateManager(), new AreaSelectionManager(), GetVisual(), 1d, default, null)
        {
            FrameRect = new Rect(20, 30, 139, 49)
        };
   }
   private static System.Windows.Media.Visual GetVisual() {
       // The window is shown once far offscreen so it gets its native handle, then hidden so it
       // never appears.
       var fake = new Window { Width = 1, Height = 1, Left = -10000, Top = -10000 };
       fake.Show();
       fake.Hide();
       return fake;
   } 
}
