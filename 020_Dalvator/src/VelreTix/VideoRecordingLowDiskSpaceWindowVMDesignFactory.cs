/*
 * Supplies a design-time low-disk-space view model for C:\, built directly without the service
 * provider.
 */
using System;

namespace VelreTix;

public class VideoRecordingLowDiskSpaceWindowVMDesignFactory : DesignFactory<VideoRecordingLowDiskSpaceWindowVM>
{
	public override VideoRecordingLowDiskSpaceWindowVM Create(IServiceProvider sp)
	{
		return new VideoRecordingLowDiskSpaceWindowVM("C:\\");
	}
}
