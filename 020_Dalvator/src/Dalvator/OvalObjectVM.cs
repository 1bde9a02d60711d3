using System.Windows.Media;

namespace Dalvator
{
    /// <summary>
    /// An ellipse inscribed in Rect; drawing, moving, resizing and undo are those of the rectangle.
    /// </summary>
    public class OvalObjectVM : RectangleObjectVM
    {
        public OvalObjectVM(OverlayWindowVM overlayWindowVM, OverlayWindowStateManager stateManager, SelectionManager selectionManager, UndoManager undoManager, double lineThickness, Color color)
            : base(overlayWindowVM, stateManager, selectionManager, undoManager, lineThickness, color) { }
    }
}
