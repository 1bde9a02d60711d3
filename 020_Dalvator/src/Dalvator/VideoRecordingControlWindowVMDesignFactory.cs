/*
 * Builds a design-time view model for the recording control window with two audio level meters on
 * the current thread's dispatcher and a callback that returns false. It is set to the Selecting
 * state, and its first duration is 23 minutes 45 seconds, parsed from "00:23:45".
 */
using System;
using System.Windows.Threading;
using Microsoft.Extensions.DependencyInjection;

namespace Dalvator;

public class VideoRecordingControlWindowVMDesignFactory : DesignFactory<VideoRecordingControlWindowVM>
{
	public override VideoRecordingControlWindowVM Create(IServiceProvider sp)
	{
		var dispatcher = Dispatcher.CurrentDispatcher;
		var vm = ActivatorUtilities.CreateInstance<VideoRecordingControlWindowVM>(sp,
			new AudioLevelMeter(dispatcher), new AudioLevelMeter(dispatcher), new Func<bool?>(() => false));
		vm.State = VideoRecordingControlWindowState.Selecting;
		vm.UpdateDuration(TimeSpan.Parse("00:23:45"), TimeSpan.Zero);
		return vm;
	}
}
