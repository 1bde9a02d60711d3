/*
 * Design-time factory that returns a NumberObjectVM centered at (110, 60) with its selection
 * visible, built on fresh standalone collaborators.
 */
using System.Windows;

namespace Dalvator;

public class NumberObjectVMDesignFactory : DesignFactory<NumberObjectVM>
{
   public override NumberObjectVM Create(IServiceProvider sp)
   {
       return new NumberObjectVM(new OverlayWindowVM(new OverlayWindowStateManager(), new AreaSelectionManager(), null, 1d, default, null), 
                                 new OverlayWindowStateManager(), 
                                 new SelectionManager(), 
                                 new UndoManager(null), 
                                 30, 
                                 System.Windows.Media.Colors.Green,
                                 69) 
        {
            // The initializer runs after the constructor, so Center and SelectionVisible replace
            // whatever the constructor assigned.
            Center = new Point(110, 60),
            SelectionVisible = true
       };
   }
}
