using System;
using Microsoft.Extensions.DependencyInjection;

namespace VelreTix;

public class VideoRecordingControlWindowVMDesignFactory : DesignFactory<VideoRecordingControlWindowVM>
{
	public override VideoRecordingControlWindowVM Create(IServiceProvider sp)
	{
		// The delegate always returns false for the preview.
		var vm = ActivatorUtilities.CreateInstance<VideoRecordingControlWindowVM>(sp, new Func<bool>(() => false));
		vm.State = VideoRecordingControlWindowState.Selecting;
		vm.Duration = TimeSpan.Parse("00:23:45");
		return vm;
	}
}
