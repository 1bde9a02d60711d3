/*
 * Builds a ScreenshotEditingDrawingWindowVM for design-time use, from a new
 * OverlayWindowStateManager and a new UndoManager.
 */
using System;

using VelreTix.Helpers;

namespace VelreTix
{
    public class ScreenshotEditingDrawingWindowVMDesignFactory : DesignFactory<ScreenshotEditingDrawingWindowVM>
    {
        public override ScreenshotEditingDrawingWindowVM Create(System.IServiceProvider sp)
        {
            // Every call returns new instances, and UndoManager receives null.
            return new ScreenshotEditingDrawingWindowVM(
                new OverlayWindowStateManager(),
                new UndoManager(null));
        }
    }
}
