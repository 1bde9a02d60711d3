/*
 * Keeps at most one recording session, creating a new one for each area selection and disposing it
 * on Hide, on a new selection or on disposal. UI-thread calls are forwarded straight to the
 * current session. Progress and device-failure events from other threads are posted to the
 * dispatcher, where the session is read when the callback runs. When no session exists, forwarded
 * calls do nothing.
 */
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Threading;
using AudioDevices;
using Common;
using MediatR;
using Microsoft.Extensions.Logging;
using VideoModuleContract;

namespace Dalvator;

public class VideoRecordingWindowManager : BaseDisposable {
	private readonly SettingsManager settingsManager;
	private readonly Dispatcher      dispatcher;

	private readonly SelectAudioDevicesVM        selectAudioDevicesVM;
	private readonly SelectCameraDevicesVM       selectCameraDevicesVM;
	private readonly IMediator                   mediator;
	private readonly VideoRecordingMutedMicrophoneWarningManager mutedMicrophoneWarningManager;
	private readonly LoggerFactory               loggerFactory;
	private readonly ILogger                     logger;
	/// <summary>
	/// Null until the first area selection and again after Hide or disposal; every forwarding call
	/// checks it.
	/// </summary>
	private          VideoRecordingSession? session;

	public VideoRecordingWindowManager(SettingsManager settingsManager,
		Dispatcher dispatcher,
		SelectAudioDevicesVM selectAudioDevicesVM,
		SelectCameraDevicesVM selectCameraDevicesVM,
		IMediator mediator,
		VideoRecordingMutedMicrophoneWarningManager mutedMicrophoneWarningManager,
		LoggerFactory loggerFactory) {
		this.settingsManager                = settingsManager;
		this.dispatcher                     = dispatcher;
		this.selectAudioDevicesVM           = selectAudioDevicesVM;
		this.selectCameraDevicesVM          = selectCameraDevicesVM;
		this.mediator                       = mediator;
		this.mutedMicrophoneWarningManager  = mutedMicrophoneWarningManager;
		this.loggerFactory                  = loggerFactory;
		logger                              = loggerFactory.CreateLogger<VideoRecordingWindowManager>();

		// The lambda reads the field when the event fires, so it reaches whichever session is
		// current, or none.
		mutedMicrophoneWarningManager.WindowPlacementRequested += (_, _) => session?.OnMutedMicrophoneWarningWindowShown();
	}

	[UIThread]
	public Task<VideoRecordingAreaSelection> SelectVideoRecordingArea(string diskName, int frameRate) {
		// A new selection disposes the previous session before replacing it.
		session?.Dispose();
		session = new VideoRecordingSession(settingsManager, dispatcher, selectAudioDevicesVM, selectCameraDevicesVM, mediator, mutedMicrophoneWarningManager, loggerFactory, diskName, frameRate);
		// The caller awaits the session's selection task, while the session stays in the field for
		// later progress and pause calls.
		return session.SelectionTask;
	}

	[UIThread]
	public void ShowLowDiskSpaceWindow() {
		session?.ShowLowDiskSpaceWindow();
	}

	[UIThread]
	public void Hide() {
		session?.Dispose();
		session = null;
	}

	[AnyThread]
	public void UpdateRecordingProgress(object? sender, RecordingProgressEventArgs e) {
		// Posted asynchronously; if Hide runs before the callback, session is null by then and the
		// update is dropped.
		dispatcher.BeginInvoke(() => {
			session?.UpdateDuration(e.Duration, e.MaxDuration);
		});
	}

	[AnyThread]
	public void UpdateAudioLevel(object? sender, AudioLevelEventArgs e) {
		// Unlike the progress and failure handlers, this calls the session on the raising thread.
		session?.ReportAudioLevel(e.DataFlow, e.Level);
	}

	[AnyThread]
	public void UpdateAudioDeviceFailed(object? sender, AudioDeviceFailedEventArgs e) {
		logger.LogWarning("Audio device failed: flow={dataFlow}, code={errorCode}",
			e.DataFlow, e.ErrorCode);
		// The message is chosen before dispatch, and the failure goes to the device selection view
		// model, so it is reported even without a session.
		var errorMessage = GetAudioDeviceErrorMessage(e.DataFlow, e.ErrorCode);
		dispatcher.BeginInvoke(() => {
			selectAudioDevicesVM.ReportAudioDeviceFailure(e.DataFlow, e.DeviceId, errorMessage);
		});
	}

	[UIThread]
	public void SetPauseState(bool paused) {
		session?.SetPauseState(paused);
		// The warning manager is paused even when there is no session.
		mutedMicrophoneWarningManager.SetPauseState(paused);
	}

	[UIThread]
	public void ToggleDrawingMode() {
		session?.ToggleDrawingMode();
	}

	private static string GetAudioDeviceErrorMessage(AudioDataFlow dataFlow, ErrorCode errorCode) {
		// MicrophoneAccessDenied always maps to the microphone access message, whatever the data flow.
		if (errorCode == ErrorCode.MicrophoneAccessDenied) {
			return Properties.Resources.Microphone_AccessDenied;
		}

		// Any flow other than Capture gets the system sound message.
		return dataFlow == AudioDataFlow.Capture
			? Properties.Resources.Microphone_GeneralError
			: Properties.Resources.SystemSound_GeneralError;
	}

	/// <summary>
	/// Only the managed session needs releasing, so the finalizer path does nothing.
	/// </summary>
	protected override void Dispose(bool disposing) {
		if (disposing) {
			session?.Dispose();
			session = null;
		}
	}
}

/// <summary>
/// Result of area selection: the chosen monitor's name and the integer rectangle to record.
/// </summary>
public class VideoRecordingAreaSelection {
	public string MonitorName { get; }
	public Rectangle RecordingArea { get; }

	public VideoRecordingAreaSelection(string monitorName, Rectangle recordingArea) {
		MonitorName   = monitorName;
		RecordingArea = recordingArea;
	}
}
