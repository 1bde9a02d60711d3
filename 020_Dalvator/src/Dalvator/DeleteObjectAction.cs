/*
 * Removes a visual object from its overlay's collection on redo and puts it back on undo. It
 * remembers the object's position in that collection when the action is built, so the action must
 * be constructed before the object is removed. Holding no coordinates of its own, it ignores
 * rescaling.
 */
using System.Collections.ObjectModel;
using Common;

namespace Dalvator;

public class DeleteObjectAction : IUndoableAction
{
    public VisualObjectVM VisualObject { get; }

    public DeleteObjectAction(VisualObjectVM visualObject, SelectionManager selectionManager)
    {
        VisualObject = visualObject;

        visualObjects = visualObject.OverlayWindowVM.VisualObjects;
        this.selectionManager = selectionManager;
        // IndexOf gives -1 if the object is not in the collection at this moment.
        index = visualObjects.IndexOf(visualObject);
    }

    public void Undo()
    {
        // An index outside 0..Count falls back to appending. For example, index -1, or index 5
        // with 3 items, inserts at 3.
        if (index < 0 || index > visualObjects.Count)
            index = visualObjects.Count;

        visualObjects.Insert(index, VisualObject);
    }

    public void Redo()
    {
        visualObjects.Remove(VisualObject);
        // Deselects the removed object so the selection never points at an object that is off the
        // canvas.
        if (ReferenceEquals(selectionManager.SelectedObject, VisualObject))
            selectionManager.Select(null);
    }

    public void RescaleCoordinates(double factor)
    {
    }

    public override string ToString()
    {
        return string.Format("{0} {1}", UndoActionKind.Delete.GetDescription(), VisualObject);
    }
    
    private readonly ObservableCollection<VisualObjectVM> visualObjects;
    private readonly SelectionManager                     selectionManager;
    private          int                                  index;
}
