/*
 * Design-time factory that builds a MarkerObjectVM over a fixed seven-point polyline, with
 * smoothing on and its selection shown, on freshly created standalone collaborators.
 */
using System.Windows;

namespace Dalvator;

public class MarkerObjectVMDesignFactory : DesignFactory<MarkerObjectVM>
{
   public override MarkerObjectVM Create(IServiceProvider sp)
   {
        var vm = new MarkerObjectVM(new OverlayWindowVM(new OverlayWindowStateManager(), new AreaSelectionManager(), null, 1d, default, null), 
                                        new OverlayWindowStateManager(), 
                                        new SelectionManager(), 
                                        new UndoManager(null), 
                                        10, 
                                        System.Windows.Media.Colors.Green);

        // The points list and the smoothingEnabled field are written directly, so UpdateProperties
        // is called only after both are in place.
        vm.points.AddRange(new Point[]
            {
                new Point( 10,  10),
                new Point( 42,  60),
                new Point( 75,  80),
                new Point(105,  60),
                new Point(135,  20),
                new Point(165,  40),
                new Point(200, 100)
            }
        );

        vm.smoothingEnabled = true;
        vm.UpdateProperties();
        vm.SelectionVisible = true;

        return vm;
   }
}
