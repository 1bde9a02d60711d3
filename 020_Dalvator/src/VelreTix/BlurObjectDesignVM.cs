/*
 * Parameterless blur view model on fresh dependencies and a new BlurredImageProvider, preset to a
 * selected 200 by 100 rectangle at (10,10).
 */
using System.Windows;
using System.Windows.Media;

namespace VelreTix
{
    public class BlurObjectDesignVM : BlurObjectVM
    {
        public BlurObjectDesignVM()
            : base(new OverlayWindowVM(new OverlayWindowStateManager(), new AreaSelectionManager(), null, 1, null), new OverlayWindowStateManager(), new SelectionManager(), new UndoManager(null), 10, Colors.Green, new BlurredImageProvider())
        {
            Rect = new Rect(10, 10, 200, 100);
            SelectionVisible = true;
        }
    }
}
