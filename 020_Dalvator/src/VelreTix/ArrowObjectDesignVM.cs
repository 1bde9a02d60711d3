/*
 * Parameterless arrow view model built on fresh dependencies, with a green 10-thick arrow from
 * (10,10) to (200,100) shown selected.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelreTix
{
    public class ArrowObjectDesignVM : ArrowObjectVM
    {
        public ArrowObjectDesignVM()
            : base(new OverlayWindowVM(new OverlayWindowStateManager(), new AreaSelectionManager(), null, 1, null), new OverlayWindowStateManager(), new SelectionManager(), new UndoManager(null), 10, System.Windows.Media.Colors.Green)
        {
            StartPoint = new Point(10, 10);
            EndPoint = new Point(200, 100);
            SelectionVisible = true;
        }
    }
}
