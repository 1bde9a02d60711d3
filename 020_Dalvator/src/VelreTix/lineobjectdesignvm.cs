/*
 * Parameterless line view model on fresh dependencies, preset to a selected green line of
 * thickness 10 from (10,10) to (200,100).
 */
using System.Windows;
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;

namespace VelreTix
{
    public class LineObjectDesignVM : LineObjectVM
    {
        public LineObjectDesignVM()
            : base(new OverlayWindowVM(new OverlayWindowStateManager(), new AreaSelectionManager(), null, 1, null), new OverlayWindowStateManager(), new SelectionManager(), new UndoManager(null), 10, Colors.Green)
        {
            StartPoint = new Point(10, 10);
            EndPoint = new Point(200, 100);
            SelectionVisible = true;
        }
    }
}
