/*
 * Builds a design-time rectangle view model with placeholder collaborators, thickness 10, green
 * colour and a 200×100 rectangle at (10,10). The object initializer sets the rectangle and
 * selection visibility after construction.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Dalvator
{
    public class RectangleObjectVMDesignFactory : DesignFactory<RectangleObjectVM>
    {
        public override RectangleObjectVM Create(IServiceProvider sp)
        {
            return new RectangleObjectVM(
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
