/*
 * Builds the camera window VM through ActivatorUtilities with the service provider, passing a new
 * DrawingVisual and AreaSelectionManager, an empty device id and frame rate 30.
 */
using System.Windows.Media;
using Microsoft.Extensions.DependencyInjection;

namespace Dalvator
{
    public class VideoRecordingCameraWindowVMDesignFactory : DesignFactory<VideoRecordingCameraWindowVM>
    {
        public override VideoRecordingCameraWindowVM Create(IServiceProvider sp) =>
            ActivatorUtilities.CreateInstance<VideoRecordingCameraWindowVM>(
                sp,
                new DrawingVisual(), new AreaSelectionManager(), "", 30);
    }
}
