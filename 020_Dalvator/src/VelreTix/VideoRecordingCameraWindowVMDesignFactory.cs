/*
 * Builds a design-time view model for the camera window, passing an empty DrawingVisual,
 * "NoCamera" and 30 as extra constructor arguments.
 */
using System;
using System.Windows.Media;
using Microsoft.Extensions.DependencyInjection;

namespace VelreTix;

public class VideoRecordingCameraWindowVMDesignFactory : DesignFactory<VideoRecordingCameraWindowVM>
{
	public override VideoRecordingCameraWindowVM Create(IServiceProvider sp)
	{
		return ActivatorUtilities.CreateInstance<VideoRecordingCameraWindowVM>(sp, new DrawingVisual(), "NoCamera", 30);
	}
}
