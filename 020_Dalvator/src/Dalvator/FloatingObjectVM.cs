/*
 * Base for objects that follow the mouse while they are the overlay's FloatingObject. It holds the
 * overlay view model and a cursor (Pen unless a subclass sets another), and routes
 * UpdateFloatingObjectPosition to a virtual MoveInFloatingMode that does nothing by default.
 */
using System.Windows;
using System.Windows.Input;

namespace Dalvator;

public abstract class FloatingObjectVM : LocalizableObservableObject {
  public OverlayWindowVM OverlayWindowVM { get; }
  public Cursor FloatingCursor { get; protected set; } = Cursors.Pen;
  protected bool IsFloating => OverlayWindowVM.FloatingObject == this;


  protected FloatingObjectVM(OverlayWindowVM overlayWindowVM)
  {
    OverlayWindowVM = overlayWindowVM;
  }
  

  public void UpdateFloatingObjectPosition(Point mousePosition) {
    MoveInFloatingMode(mousePosition);
  }
  protected virtual void MoveInFloatingMode(Point mousePosition) {
  }
}
