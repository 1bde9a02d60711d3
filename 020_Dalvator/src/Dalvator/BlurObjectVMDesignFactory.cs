/*
 * Creates a sample selected blur object with fixed values: a 200 by 100 rectangle at (10, 10),
 * fresh managers, a new BlurredImageProvider, and null for the remaining arguments.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Dalvator;

public class BlurObjectVMDesignFactory : DesignFactory<BlurObjectVM> {
  public override BlurObjectVM Create(IServiceProvider sp) {
    return new BlurObjectVM(new OverlayWindowVM(new OverlayWindowStateManager(), new AreaSelectionManager(), null, 1, new Size(), null), new OverlayWindowStateManager(), new SelectionManager(), new UndoManager(null), 10, Colors.Green, new BlurredImageProvider()) { Rect = new Rect(10, 10, 200, 100), SelectionVisible = true };
  }
}
