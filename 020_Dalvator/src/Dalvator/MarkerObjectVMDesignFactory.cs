using System;
using System.Windows;
using System.Windows.Media;

namespace Dalvator
{
    public class MarkerObjectVMDesignFactory : DesignFactory<MarkerObjectVM>
    {
        public override MarkerObjectVM Create(IServiceProvider sp)
        {
            var result = new MarkerObjectVM(
                new OverlayWindowVM(new(), new AreaSelectionManager(), null, 1, new Size(), null),
                new OverlayWindowStateManager(),
                new SelectionManager(),
                new UndoManager(null),
                10,
                Colors.Green);

            // The same smoothed seven-point stroke as the pencil sample; UpdateProperties runs
            // after the points and the smoothing flag are set, so the geometry is built from both.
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
            result.smoothingEnabled = true;
            result.UpdateProperties();
            result.SelectionVisible = true;

            return result;
        }
    }
}
