/*
 * Drives resizing of an overlay object through mouse commands and template hooks that subclasses
 * override. A subclass calls the StartResize helper from a handle's mouse-down. That helper
 * captures the mouse, sets the dragging flag, switches the shared state to ResizingObject, selects
 * the object and calls the StartResize hook. While that state and the flag both hold, the
 * generated ResizeCommand passes each mouse position to Resize. EndResizeCommand clears the flag,
 * calls EndResize, returns the state to DrawingToolSelected and releases capture.
 */
using CommunityToolkit.Mvvm.Input;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Dalvator
{
    public partial class ResizableObjectVM<THandle> : VisualObjectVM
    {
        protected ResizableObjectVM(OverlayWindowVM overlayWindowVM, OverlayWindowStateManager stateManager, SelectionManager selectionManager, UndoManager undoManager, double lineThickness, Color color) : base(overlayWindowVM, stateManager, selectionManager, undoManager, lineThickness, color)
        {
        }

        #region Commands

        [RelayCommand]
        private void Resize(MouseEventArgs e)
        {
            if (stateManager.State == OverlayWindowState.ResizingObject && isDragging)
            {
                Resize(e.GetPosition(null));
                e.Handled = true;
            }
        }

        [RelayCommand]
        private void EndResize(MouseButtonEventArgs e)
        {
            if (stateManager.State == OverlayWindowState.ResizingObject && isDragging)
            {
                isDragging = false;
                EndResize();
                stateManager.SetState(OverlayWindowState.DrawingToolSelected);
                (e.Source as UIElement).ReleaseMouseCapture();
                e.Handled = true;
            }
        }

        #endregion Commands

        #region TemplateMethods

        protected virtual void StartResize(Point mousePosition, THandle resizeHandle) { }

        protected virtual void Resize(Point mousePosition) { }

        protected virtual void EndResize() { }

        #endregion TemplateMethods

        #region Helpers

        protected void StartResize(MouseButtonEventArgs e, THandle resizeHandle)
        {
            // A resize can start only from the idle drawing state; in any other state the event is
            // left unhandled.
            if (stateManager.State == OverlayWindowState.DrawingToolSelected)
            {
                (e.Source as UIElement).CaptureMouse();
                isDragging = true;
                stateManager.SetState(OverlayWindowState.ResizingObject, OverlayWindowVM);
                selectionManager.Select(this);
                StartResize(e.GetPosition(null), resizeHandle);
                e.Handled = true;
            }
        }

        #endregion Helpers
    }
}
