/*
 * Builds a sample pencil stroke for the designer, with placeholder collaborators, thickness 10,
 * green colour, seven fixed points, smoothing on and the selection shown. The points are written
 * directly, so UpdateProperties derives the geometry and bounds afterwards.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Dalvator
{
    public class PencilObjectVMDesignFactory : DesignFactory<PencilObjectVM>
    {
        public override PencilObjectVM Create(IServiceProvider sp)
        {
            var result = new PencilObjectVM(
                new OverlayWindowVM(new(), new AreaSelectionManager(), null, 1, new Size(), null),
                new OverlayWindowStateManager(),
                new SelectionManager(),
                new UndoManager(null),
                10,
                Colors.Green);

            result.points.AddRange(
            [
                new(10, 10),
                new(42, 60),
                new(75, 80),
                new(105, 60),
                new(135, 20),
                new(165, 40),
                new(200, 100)
            ]);
            // This is set before UpdateProperties so the preview shows the smoothed curve rather
            // than the polyline.
            result.smoothingEnabled = true;
            result.UpdateProperties();
            result.SelectionVisible = true;

            return result;
        }
    }
}
