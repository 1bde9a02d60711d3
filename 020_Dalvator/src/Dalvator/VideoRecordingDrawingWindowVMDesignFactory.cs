/*
 * Builds a design-time drawing panel view model from a DrawingWindowVM with new state and undo
 * managers and every tool, with the panel shown expanded.
 */
using System;
using Microsoft.Extensions.DependencyInjection;

namespace Dalvator
{
    public class VideoRecordingDrawingWindowVMDesignFactory : DesignFactory<VideoRecordingDrawingWindowVM>
    {
        public override VideoRecordingDrawingWindowVM Create(IServiceProvider sp)
        {
            var drawingWindowVM = new DrawingWindowVM(
                new OverlayWindowStateManager(),
                new UndoManager(null),
                DrawingWindowVM.AllTools
            );

            // ActivatorUtilities resolves the remaining constructor parameters from the provider,
            // while the explicit drawingWindowVM fills its own parameter.
            var videoRecordingDrawingWindowVM = ActivatorUtilities.CreateInstance<VideoRecordingDrawingWindowVM>(
                sp,
                drawingWindowVM
            );
            videoRecordingDrawingWindowVM.Expanded = true;

            return videoRecordingDrawingWindowVM;
        }
    }
}
