/*
 * Undo step for removing a visual object from its overlay window. Redo removes the object again
 * and clears the selection if it was selected. Undo reinserts the object at the index it had when
 * the action was built.
 */
using Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace VelreTix
{
    public class DeleteObjectAction : IUndoableAction
    {
        private readonly VisualObjectVM visualObject;
        private readonly ObservableCollection<VisualObjectVM> visualObjects;
        private readonly SelectionManager selectionManager;

        private int index;

        public DeleteObjectAction(VisualObjectVM visualObject, SelectionManager selectionManager)
        {
            this.visualObject = visualObject;
            visualObjects = visualObject.OverlayWindowVM.VisualObjects;
            this.selectionManager = selectionManager;
            // The index has to be read while the object is still in the collection. This is why
            // ScreenshotEditor builds this action before it removes the object.
            index = visualObjects.IndexOf(visualObject);
        }

        public void Undo()
        {
            // An index of -1, or one past the current end, is clamped so Insert cannot throw. In
            // that case the object goes last.
            if(index < 0 || index > visualObjects.Count)
            {
                index = visualObjects.Count;
            }
            visualObjects.Insert(index, visualObject);
        }

        public void Redo()
        {
            visualObjects.Remove(visualObject);
            if (selectionManager.SelectedObject == visualObject)
            {
                selectionManager.Select(null);
            }
        }

        public override string ToString() => $"{UndoActionKind.Delete.GetDescription()} {visualObject}";
    }
}
