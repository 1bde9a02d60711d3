/*
 * Parameterless marker view model on fresh dependencies, seeded by writing seven points and
 * smoothing directly into inherited fields, then calling UpdateProperties, with selection shown.
 */
using System.Windows;
using System.Windows.Media;

namespace VelreTix
{
    public class MarkerObjectDesignVM : MarkerObjectVM
    {
        public MarkerObjectDesignVM()
            : base(new OverlayWindowVM(new OverlayWindowStateManager(), new AreaSelectionManager(), null, 1, null), new OverlayWindowStateManager(), new SelectionManager(), new UndoManager(null), 10, Colors.Green)
        {
            points.AddRange(new Point[] { new Point(10, 10), new Point(42, 60), new Point(75, 80), new Point(105, 60), new Point(135, 20), new Point(165, 40), new Point(200, 100) });
            smoothingEnabled = true;
            UpdateProperties();
            SelectionVisible = true;
        }
    }
}
