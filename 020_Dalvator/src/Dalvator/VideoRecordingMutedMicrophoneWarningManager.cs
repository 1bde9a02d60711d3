/*
 * Shows a warning window while a video recording is running, the chosen microphone is muted but
 * working, and the speech monitor reports that a warning is wanted. Speech reports, settings
 * changes, device property changes, pause and stop calls and window events each update shared
 * flags, then call UpdateVisibility. UpdateVisibility creates or closes the single window as the
 * combined condition flips. NotifyRecordingStarted must come first, because nothing shows while
 * recordingSessionActive is false. Hide ends the session and clears every flag.
 */
using System;
using System.Windows.Threading;
using Common;
using MediatR;
using AudioDevices;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Dalvator;

public sealed class VideoRecordingMutedMicrophoneWarningManager
{
    private readonly SettingsManager settingsManager;
    private readonly Dispatcher dispatcher;
    private readonly SelectAudioDevicesVM selectAudioDevicesVM;
    private readonly IMediator mediator;
    private readonly ILogger logger;
    /// <summary>
    /// Gets capture speech states through Report, and UpdateVisibility reads its WarningDesired
    /// flag; Reset is called whenever counting should start again for a new context.
    /// </summary>
    private readonly SpeechActivityMonitor speechActivityMonitor = new();

    /// <summary>
    /// Null whenever no warning is on screen; UpdateVisibility uses this as the shown or hidden
    /// state.
    /// </summary>
    private VideoRecordingMutedMicrophoneWindow window;
    private bool recordingSessionActive;
    private bool recordingPaused;
    /// <summary>
    /// Set when the user closes the warning, and kept until the mute state changes or the session
    /// ends, so a closed warning stays closed.
    /// </summary>
    private bool suppressed;

    public VideoRecordingMutedMicrophoneWindow Window => window;

    public event EventHandler WindowPlacementRequested;

    public VideoRecordingMutedMicrophoneWarningManager(SettingsManager settingsManager, Dispatcher dispatcher, SelectAudioDevicesVM selectAudioDevicesVM, IMediator mediator, ILogger<VideoRecordingMutedMicrophoneWarningManager> logger = null)
    {
        this.settingsManager = settingsManager;
        this.dispatcher = dispatcher;
        this.selectAudioDevicesVM = selectAudioDevicesVM;
        this.mediator = mediator;
        this.logger = (ILogger?)logger ?? NullLogger.Instance;

        settingsManager.SettingsChanged += SettingsManager_SettingsChanged;
        selectAudioDevicesVM.PropertyChanged += SelectAudioDevicesVM_PropertyChanged;
        speechActivityMonitor.WarningDesiredChanged += SpeechActivityMonitor_WarningDesiredChanged;
    }

    [AnyThread]
    public void UpdateSpeechActivity(object sender, SpeechActivityEventArgs e)
    {
        // Render-side speech events are ignored; only microphone activity counts.
        if (e.DataFlow != AudioDataFlow.Capture) return;
        speechActivityMonitor.Report(e.IsActive);
    }

    [UIThread]
    public void NotifyRecordingStarted()
    {
        recordingSessionActive = true;
        // Speech seen before recording started should not trigger a warning.
        speechActivityMonitor.Reset();
    }

    [UIThread]
    public void SetPauseState(bool paused)
    {
        recordingPaused = paused;
        // On resume, speech reported before the pause is discarded.
        if (!paused)
        {
            speechActivityMonitor.Reset();
        }

        UpdateVisibility();
    }

    [UIThread]
    public void Hide()
    {
        // The window is closed before the flags are cleared.
        HideWindow();
        recordingSessionActive = false;
        recordingPaused = false;
        suppressed = false;
        speechActivityMonitor.Reset();
    }

    [UIThread]
    private void UpdateVisibility()
    {
        // Hovering keeps an open window up after the monitor stops wanting it, so the user can
        // reach its buttons; Window_MouseLeave then checks again. The other terms must all hold,
        // so the window closes on unmute, on pause or when the setting is turned off, even under
        // the mouse.
        var shouldShow = (speechActivityMonitor.WarningDesired || (window?.IsMouseOver ?? false))
                                                              && settingsManager.Settings.ShowMutedMicrophoneWarning
                                                              && WindowCaptureExclusion.CanHideWindowsFromCapture()
                                                              && recordingSessionActive
                                                              && !recordingPaused
                                                              && selectAudioDevicesVM.IsInputAudioDeviceMuted
                                                              && selectAudioDevicesVM.IsActualInputAudioDeviceWorking
                                                              && !suppressed;

        // Showing or hiding happens only when the state changes, so repeated calls never create a
        // second window.
        if (shouldShow && window is null)
        {
            ShowWindow();
        }
        else if (!shouldShow && window is not null)
        {
            HideWindow();
        }
    }

    [UIThread]
    private void ShowWindow()
    {
        logger.LogInformation("Showing muted microphone warning");
        var vm = new VideoRecordingMutedMicrophoneWindowVM(selectAudioDevicesVM, mediator);
        vm.CloseRequested += WindowVM_CloseRequested;
        window = new VideoRecordingMutedMicrophoneWindow();
        window.DataContext = vm;
        window.MouseLeave += Window_MouseLeave;
        // Placement is requested after layout and before the window appears, so subscribers can
        // place it before it is first drawn.
        window.EnsureLayoutUpdated();
        WindowPlacementRequested?.Invoke(this, EventArgs.Empty);
        window.ShowWindow();
    }

    [UIThread]
    private void HideWindow()
    {
        // Hide calls this even when nothing is shown.
        if (window is null) return;
        logger.LogInformation("Hiding muted microphone warning");
        // Unsubscribing stops a closing window from raising MouseLeave and starting another check.
        window.MouseLeave -= Window_MouseLeave;
        window.ForceClose();
        window = null;
    }

    [UIThread]
    private void SettingsManager_SettingsChanged(object sender, SettingsChangedEventArgs e)
    {
        // Other settings changes do not affect the warning.
        if (e.Old.ShowMutedMicrophoneWarning == e.New.ShowMutedMicrophoneWarning) return;
        if (e.New.ShowMutedMicrophoneWarning)
        {
            speechActivityMonitor.Reset();
        }
        UpdateVisibility();
    }

    [UIThread]
    private void SelectAudioDevicesVM_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Any mute toggle clears a user dismissal and restarts speech tracking, so muting again
        // can warn again.
        if (e.PropertyName == nameof(SelectAudioDevicesVM.IsInputAudioDeviceMuted))
        {
            suppressed = false;
            speechActivityMonitor.Reset();
        }
        // Device id and error message changes can change IsActualInputAudioDeviceWorking, so they
        // also trigger a check.
        if (e.PropertyName is nameof(SelectAudioDevicesVM.IsInputAudioDeviceMuted)
            or nameof(SelectAudioDevicesVM.ActualInputAudioDeviceId)
            or nameof(SelectAudioDevicesVM.InputAudioDeviceErrorMessage))
        {
            UpdateVisibility();
        }
    }

    [AnyThread]
    private void SpeechActivityMonitor_WarningDesiredChanged(object sender, EventArgs e)
    {
        // The monitor may raise this on any thread, so the check is queued to the dispatcher's
        // thread.
        dispatcher.BeginInvoke(new Action(UpdateVisibility));
    }

    [UIThread]
    private void WindowVM_CloseRequested(object sender, EventArgs e)
    {
        // The window closes through UpdateVisibility, because suppressed now fails the condition.
        suppressed = true;
        UpdateVisibility();
    }

    [UIThread]
    private void Window_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
    {
        UpdateVisibility();
    }
}
