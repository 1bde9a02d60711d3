/*
 * Creates a sample selected green line with fixed values: thickness 10, from (10, 10) to (200,
 * 100), with fresh managers and null for the remaining arguments.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Dalvator;

public class LineObjectVMDesignFactory : DesignFactory<LineObjectVM> {
  public override LineObjectVM Create(IServiceProvider sp) {
    return new LineObjectVM(new OverlayWindowVM(new OverlayWindowStateManager(), new AreaSelectionManager(), null, 1, new Size(), null), new OverlayWindowStateManager(), new SelectionManager(), new UndoManager(null), 10, Colors.Green) { StartPoint = new Point(10, 10), EndPoint = new Point(200, 100), SelectionVisible = true };
  }
}
