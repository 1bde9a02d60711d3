/*
 * Design-time factory returning a LineObjectVM from (10,10) to (200,100) with its selection
 * visible, on fresh standalone collaborators.
 */
using VelreTix.Log;
using System.Windows;

namespace VelreTix;

public class LineObjectVMDesignFactory : DesignFactory<LineObjectVM> 
{
   public override LineObjectVM Create(IServiceProvider sp)
   {
       return new LineObjectVM(new OverlayWindowVM(new OverlayWindowStateManager(), new AreaSelectionManager(), null, 1d, default, null), 
                               new OverlayWindowStateManager(), 
                               new SelectionManager(), 
                               new UndoManager(null), 
                               10, 
                               System.Windows.Media.Colors.Green)
        {
            // The initializer values are applied after the constructor, replacing any endpoints it
            // set.
            StartPoint = new Point(10, 10), 
            EndPoint = new Point(200, 100),
            SelectionVisible = true
        };
   }
}
