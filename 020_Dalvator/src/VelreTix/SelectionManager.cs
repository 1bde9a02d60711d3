/*
 * Tracks the single selected visual object. Select raises SelectedObjectChanged only when the
 * object differs from the current one, and RaiseSelectedObjectChanged lets callers notify without
 * making a change.
 */
using System;

namespace VelreTix
{
    public class SelectionManager
    {
        public VisualObjectVM SelectedObject { get; private set; }

        public event EventHandler SelectedObjectChanged;

        public void Select(VisualObjectVM visualObject)
        {
            if (SelectedObject != visualObject)
            {
                SelectedObject = visualObject;
                RaiseSelectedObjectChanged();
            }
        }

        public void RaiseSelectedObjectChanged()
        {
            SelectedObjectChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
