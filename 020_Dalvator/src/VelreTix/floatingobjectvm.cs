/*
 * Base for view models that can follow the mouse while floating: an object floats when the
 * overlay's FloatingObject is this instance, and UpdateFloatingObjectPosition forwards to an
 * overridable hook that does nothing by default.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace VelreTix
{
    public abstract class FloatingObjectVM : ObservableObject
    {
        public OverlayWindowVM OverlayWindowVM { get; }
        public Cursor FloatingCursor { get; protected set; } = Cursors.Pen;
        protected bool IsFloating => OverlayWindowVM.FloatingObject == this;

        protected FloatingObjectVM(OverlayWindowVM overlayWindowVM)
        {
            OverlayWindowVM = overlayWindowVM;
        }

        public void UpdateFloatingObjectPosition(Point mousePosition) => MoveInFloatingMode(mousePosition);
        protected virtual void MoveInFloatingMode(Point mousePosition) {/*do nothing*/}
    }
}
