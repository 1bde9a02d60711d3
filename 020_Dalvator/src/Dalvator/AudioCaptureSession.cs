/*
 * Mirrors the audio device selection held by a view model into commands sent through the mediator,
 * sending a command for a data flow only when its device id or mute state differs from what was
 * last recorded. Begin records the current input and output state without sending anything, then
 * subscribes to PropertyChanged. Each handled property change funnels into ApplyChange, which
 * compares against the shared per-flow record, updates it and sends. Dispose removes the
 * subscription.
 */
namespace Dalvator;

using Commands;

using AudioDevices;

using global::Common;

using MediatR;

using System.ComponentModel;

[UIThread]
public sealed class AudioCaptureSession : BaseDisposable {
	private readonly SelectAudioDevicesVM selectAudioDevicesVM;
	private readonly IMediator            mediator;
	/// <summary>
	/// One record per data flow; both keys are created here, so the indexer lookups for Capture and
	/// Render never miss.
	/// </summary>
	private readonly Dictionary<AudioDataFlow, LastSentAudioDevice> lastSent = new() {
			{ AudioDataFlow.Capture, new LastSentAudioDevice() },
			{ AudioDataFlow.Render,  new LastSentAudioDevice() }
	};

	public string? InputDeviceId => lastSent[AudioDataFlow.Capture].DeviceId;

	public string? OutputDeviceId => lastSent[AudioDataFlow.Render].DeviceId;

	public bool IsInputMuted => lastSent[AudioDataFlow.Capture].IsMuted;

	public bool IsOutputMuted => lastSent[AudioDataFlow.Render].IsMuted;

	public AudioCaptureSession(
			SelectAudioDevicesVM selectAudioDevicesVM,
			IMediator            mediator
	) {
		this.selectAudioDevicesVM  = selectAudioDevicesVM;
		this.mediator              = mediator;
	}

	/// <summary>
	/// Takes a snapshot before subscribing, so the first change handled afterwards is compared
	/// against the state at Begin time rather than against empty records.
	/// </summary>
	public void Begin() {
		lastSent[AudioDataFlow.Capture].DeviceId = selectAudioDevicesVM.ActualInputAudioDeviceId;
		lastSent[AudioDataFlow.Capture].IsMuted  = selectAudioDevicesVM.IsInputAudioDeviceMuted;

		lastSent[AudioDataFlow.Render].DeviceId = selectAudioDevicesVM.ActualOutputAudioDeviceId;
		lastSent[AudioDataFlow.Render].IsMuted  = selectAudioDevicesVM.IsOutputAudioDeviceMuted;

		selectAudioDevicesVM.PropertyChanged += SelectAudioDevicesVM_PropertyChanged;
	}

	private void SelectAudioDevicesVM_PropertyChanged(object? sender, PropertyChangedEventArgs e) {
		// A device id change and a mute change for the same flow both re-read both current values
		// of that flow. Property names not listed here are ignored.
		switch (e.PropertyName) {
			case nameof(SelectAudioDevicesVM.ActualInputAudioDeviceId):
			case nameof(SelectAudioDevicesVM.IsInputAudioDeviceMuted):
				ApplyChange(
					AudioDataFlow.Capture,
					selectAudioDevicesVM.ActualInputAudioDeviceId,
					selectAudioDevicesVM.IsInputAudioDeviceMuted
				);
				break;
			case nameof(SelectAudioDevicesVM.ActualOutputAudioDeviceId):
			case nameof(SelectAudioDevicesVM.IsOutputAudioDeviceMuted):
				ApplyChange(
					AudioDataFlow.Render,
					selectAudioDevicesVM.ActualOutputAudioDeviceId,
					selectAudioDevicesVM.IsOutputAudioDeviceMuted
				);
				break;
		}
	}

	private void ApplyChange(AudioDataFlow dataFlow, string? deviceId, bool isMuted) {
		var info = lastSent[dataFlow];
		// Suppresses repeated notifications that carry no real change for this flow.
		if (deviceId == info.DeviceId && isMuted == info.IsMuted) return;

		// The record is updated even when the id is null. So id "A", then null, then "A" again
		// sends a command on the last step, because "A" now differs from the stored null.
		info.DeviceId = deviceId;
		info.IsMuted  = isMuted;

		// A null id is recorded but not sent. A non-null id also clears that flow's error message
		// before the command goes out.
		if (deviceId != null) {
			if (dataFlow == AudioDataFlow.Capture) {
				selectAudioDevicesVM.InputAudioDeviceErrorMessage = null;
			}
			else {
				selectAudioDevicesVM.OutputAudioDeviceErrorMessage = null;
			}

			mediator.Send(new SetAudioDeviceCommand(dataFlow, deviceId, isMuted));
		}
	}

	/// <summary>
	/// Only the event subscription needs releasing; the view model and mediator are not disposed
	/// here.
	/// </summary>
	protected override void Dispose(bool disposing) {
		if (disposing) {
			selectAudioDevicesVM.PropertyChanged -= SelectAudioDevicesVM_PropertyChanged;
		}
	}

	private sealed class LastSentAudioDevice {
		public string? DeviceId { get; set; }
		public bool IsMuted    { get; set; }
	}
}
