using System;
using System.Windows;
using System.Windows.Media;

namespace Dalvator
{
    public class OvalObjectVMDesignFactory : DesignFactory<OvalObjectVM>
    {
        public override OvalObjectVM Create(IServiceProvider sp)
        {
            // A selected green oval of thickness 10 in a 200x100 box at (10,10).
            return new OvalObjectVM(
                new OverlayWindowVM(new(), new AreaSelectionManager(), null, 1, new Size(), null),
                new OverlayWindowStateManager(),
                new SelectionManager(),
                new UndoManager(null),
                10,
                Colors.Green)
            {
                Rect = new(10, 10, 200, 100),
                SelectionVisible = true,
            };
        }
    }
}
