/*
 * Holds the warning window, which is kept out of screen capture, and its view model. The view
 * model raises CloseRequested for the manager to handle and sends a command to open the microphone
 * settings.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Common;
using AudioDevices;
using CommunityToolkit.Mvvm.Input;
using Dalvator.Commands;
using MediatR;

namespace Dalvator;

public partial class VideoRecordingMutedMicrophoneWindow : PanelWindow
{
    /// <summary>
    /// Keeps the warning out of the recorded video.
    /// </summary>
    protected override bool ExcludeFromCapture => true;

    public VideoRecordingMutedMicrophoneWindow()
    {
        InitializeComponent();
    }
}

public partial class VideoRecordingMutedMicrophoneWindowVM : LocalizableObservableObject
{
    private readonly IMediator mediator;

    public SelectAudioDevicesVM SelectAudioDevicesVM { get; }

    public event EventHandler CloseRequested;

    public VideoRecordingMutedMicrophoneWindowVM(SelectAudioDevicesVM selectAudioDevicesVM, IMediator mediator)
    {
        // The window binds to the shared device view model, so mute and error state show live.
        this.SelectAudioDevicesVM = selectAudioDevicesVM ?? throw new ArgumentNullException(nameof(selectAudioDevicesVM));
        this.mediator = mediator;
    }

    [RelayCommand]
    private System.Threading.Tasks.Task OpenMicrophoneSettings()
    {
        // The returned task lets the generated command track when it finishes.
        return mediator.Send(new OpenMicrophoneSettingsCommand());
    }

    [RelayCommand]
    private void Close()
    {
        // The view model does not close the window itself; the manager sets its suppressed flag
        // and closes it.
        CloseRequested?.Invoke(this, EventArgs.Empty);
    }
}
