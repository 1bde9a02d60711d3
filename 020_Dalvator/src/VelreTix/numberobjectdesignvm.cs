/*
 * Parameterless number view model on fresh dependencies, showing number 69 at (110,60) with
 * thickness 30, selected; setting Center triggers its size calculation.
 */
using System.Windows;
using System.Windows.Media;

namespace VelreTix
{
    public class NumberObjectDesignVM : NumberObjectVM
    {
        public NumberObjectDesignVM()
            : base(new OverlayWindowVM(new OverlayWindowStateManager(), new AreaSelectionManager(), null, 1, null), new OverlayWindowStateManager(), new SelectionManager(), new UndoManager(null), 30, Colors.Green, 69)
        {
            Center = new Point(110, 60);
            SelectionVisible = true;
        }
    }
}
