/*
 * Holds the single selected object and raises SelectedObjectChanged only when Select changes it,
 * or when RaiseSelectedObjectChanged forces it.
 */
using System;

namespace Dalvator;

public class SelectionManager {
	public VisualObjectVM? SelectedObject { get; private set; }

	public event EventHandler? SelectedObjectChanged;

	public void Select(VisualObjectVM? visualObject) {
		if (SelectedObject != visualObject) {
			SelectedObject = visualObject;
			RaiseSelectedObjectChanged();
		}
	}
	
	public void RaiseSelectedObjectChanged() {
		SelectedObjectChanged?.Invoke(this, EventArgs.Empty);
	}
}
