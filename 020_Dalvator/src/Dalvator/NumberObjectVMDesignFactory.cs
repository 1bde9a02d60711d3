using System;
using System.Windows;
using System.Windows.Media;

namespace Dalvator
{
    public class NumberObjectVMDesignFactory : DesignFactory<NumberObjectVM>
    {
        public override NumberObjectVM Create(IServiceProvider sp)
        {
            // A selected green badge numbered 69, thickness 30, centred at (110,60).
            return new NumberObjectVM(
                new OverlayWindowVM(new(), new AreaSelectionManager(), null, 1, new Size(), null),
                new OverlayWindowStateManager(),
                new SelectionManager(),
                new UndoManager(null),
                30,
                Colors.Green,
                69)
            {
                Center = new(110, 60),
                SelectionVisible = true,
            };
        }
    }
}
