/*
 * Marker variant of the pencil view model that keeps all pencil behavior except the effective
 * stroke, which is three times LineThickness, e.g. 10 becomes 30.
 */
using System.Windows.Media;

namespace Dalvator
{
    public class MarkerObjectVM : PencilObjectVM
    {
        public MarkerObjectVM(OverlayWindowVM overlayWindowVM, OverlayWindowStateManager stateManager, SelectionManager selectionManager, UndoManager undoManager, double lineThickness, Color color)
            : base(overlayWindowVM, stateManager, selectionManager, undoManager, lineThickness, color) { }

        protected override double GetEffectiveLineThickness() => LineThickness * 3;
    }
}
