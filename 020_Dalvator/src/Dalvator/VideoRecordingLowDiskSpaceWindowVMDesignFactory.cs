/*
 * Gives the designer a low disk space view model with a sample drive path.
 */
using System;

namespace Dalvator
{
    public class VideoRecordingLowDiskSpaceWindowVMDesignFactory : DesignFactory<VideoRecordingLowDiskSpaceWindowVM>
    {
        public override VideoRecordingLowDiskSpaceWindowVM Create(IServiceProvider sp)
        {
            return new VideoRecordingLowDiskSpaceWindowVM("C:\\");
        }
    }
}
