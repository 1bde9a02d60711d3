/*
 * Design-time factory returning an OvalObjectVM whose Rect starts at (10,10) and is 200 by 100, so
 * it ends at (210,110), with its selection visible.
 */
using System.Windows;

namespace Dalvator;

public class OvalObjectVMDesignFactory : DesignFactory<OvalObjectVM>
{
   public override OvalObjectVM Create(IServiceProvider sp)
   {
       return new OvalObjectVM(new OverlayWindowVM(new OverlayWindowStateManager(), new AreaSelectionManager(), null, 1d, default, null), 
                               new OverlayWindowStateManager(), 
                               new SelectionManager(), 
                               new UndoManager(null), 
                               10, 
                               System.Windows.Media.Colors.Green)
        {
            // Set after the constructor runs, overriding any values it assigned.
            Rect = new Rect(10, 10, 200, 100), 
            SelectionVisible = true
        };
   }
}
