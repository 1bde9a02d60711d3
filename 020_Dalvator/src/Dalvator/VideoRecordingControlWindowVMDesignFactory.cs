using System;
using System.Windows.Threading;
using Microsoft.Extensions.DependencyInjection;

namespace Dalvator;

public class VideoRecordingControlWindowVMDesignFactory : DesignFactory<VideoRecordingControlWindowVM>
{
	public override VideoRecordingControlWindowVM Create(IServiceProvider sp)
	{
		// The level meters are the designer's own, and the confirmation delegate always returns
		// false for the preview.
		var dispatcher = Dispatcher.CurrentDispatcher;
		var vm = ActivatorUtilities.CreateInstance<VideoRecordingControlWindowVM>(sp,
			new AudioLevelMeter(dispatcher), new AudioLevelMeter(dispatcher), new Func<bool?>(() => false));
		vm.State = VideoRecordingControlWindowState.Recording;
		vm.UpdateDuration(TimeSpan.Parse("00:23:45"), TimeSpan.FromMinutes(60));
		return vm;
	}
}
