/*
 * Undo entry for an object added to its overlay window's collection: Undo removes it and clears it
 * from the selection, and Redo reinserts it at the index recorded at construction.
 */
using System.Collections.ObjectModel;
using Common;

namespace Dalvator;

public class AddObjectAction : IUndoableAction {
	private readonly ObservableCollection<VisualObjectVM> visualObjects;
	private readonly SelectionManager selectionManager;

	public VisualObjectVM VisualObject { get; }
	private int index;

	public AddObjectAction(VisualObjectVM visualObject, SelectionManager selectionManager) {
		VisualObject = visualObject;
		visualObjects = visualObject.OverlayWindowVM.VisualObjects;
		this.selectionManager = selectionManager;
		index = visualObjects.IndexOf(visualObject);
	}

	public void Undo() {
		visualObjects.Remove(VisualObject);
		
		if (selectionManager.SelectedObject == VisualObject) {
			selectionManager.Select(null);
		}
	}

	public void Redo() {
		// An index of -1 (object absent at construction) or one past the end after other removals
		// falls back to appending.
		if (index < 0 || index > visualObjects.Count) {
			index = visualObjects.Count;
		}
		
		visualObjects.Insert(index, VisualObject);
	}

	public void RescaleCoordinates(double factor) {
		// No coordinates 
	}
	
	public override string ToString()
		=> $"{UndoActionKind.Add.GetDescription()} {VisualObject}";
}
