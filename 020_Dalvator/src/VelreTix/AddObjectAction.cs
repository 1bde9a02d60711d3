/*
 * Records that a visual object was put into its overlay window's VisualObjects collection, so the
 * undo manager can reverse it. Undo removes the object and clears the selection if that object was
 * selected. Redo puts it back at the position captured when the action was built.
 */
using Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace VelreTix
{
    public class AddObjectAction : IUndoableAction
    {
        private readonly ObservableCollection<VisualObjectVM> visualObjects;
        private readonly SelectionManager selectionManager;

        private int index;

        public VisualObjectVM VisualObject { get; }

        public AddObjectAction(VisualObjectVM visualObject, SelectionManager selectionManager)
        {
            VisualObject = visualObject;
            visualObjects = visualObject.OverlayWindowVM.VisualObjects;
            this.selectionManager = selectionManager;

            // This index is captured once, here. If the object is not yet in the collection the
            // value is -1, and Redo then appends the object at the end.
            index = visualObjects.IndexOf(visualObject);
        }

        public void Undo()
        {
            visualObjects.Remove(VisualObject);
            if (selectionManager.SelectedObject == VisualObject)
            {
                selectionManager.Select(null);
            }
        }

        public void Redo()
        {
            if (index < 0 || index > visualObjects.Count)
            {
                index = visualObjects.Count;
            }
            visualObjects.Insert(index, VisualObject);
        }

        public override string ToString() => $"{UndoActionKind.Add.GetDescription()} {VisualObject}";
    }
}
