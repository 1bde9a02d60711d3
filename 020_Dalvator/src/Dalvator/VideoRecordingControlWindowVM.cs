/*
 * View model for the recording control panel. It moves State from Selecting to Recording on Start,
 * or to Canceled on a cancel during selection. Stop, pause, drawing and cancel-while-recording
 * presses go to the mediator as commands. Paused is never flipped by these commands; it changes
 * only when SetPauseState is called, and DurationText changes only through UpdateDuration. Cancel
 * also depends on the cancelConfirmation callback to ask the user before deleting a recording.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Dalvator.Commands;
using Dalvator.Properties;
using MediatR;
using Microsoft.Extensions.Logging;

namespace Dalvator
{
    /// <summary>
    /// <see cref="VideoRecordingControlWindow"/>
    /// </summary>
    public partial class VideoRecordingControlWindowVM : LocalizableObservableObject
    {
        private readonly IMediator mediator;
        /// <summary>
        /// Asked for the user's answer during a cancel while recording: true deletes the recording,
        /// false keeps it.
        /// </summary>
        private readonly Func<bool?> cancelConfirmation;
        private readonly ILogger logger;

        public Settings Settings { get; }
        public SelectAudioDevicesVM SelectAudioDevicesVM { get; }
        public SelectCameraDevicesVM SelectCameraDevicesVM { get; }
        public AudioLevelMeter InputAudioLevelMeter { get; }
        public AudioLevelMeter OutputAudioLevelMeter { get; }

        /// <summary>
        /// Every change re-raises IsSelecting and IsRecording and re-evaluates StartCommand, so the
        /// Start button disables as soon as recording begins.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsSelecting))]
        [NotifyPropertyChangedFor(nameof(IsRecording))]
        [NotifyCanExecuteChangedFor(nameof(StartCommand))]
        private VideoRecordingControlWindowState state;

        [ObservableProperty]
        private string durationText = "";

        /// <summary>
        /// Each change also refreshes the pause button text and tooltip, which swap between pause
        /// and resume wording.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(PauseButtonText))]
        [NotifyPropertyChangedFor(nameof(PauseToolTip))]
        private bool paused;

        public bool IsSelecting => State == VideoRecordingControlWindowState.Selecting;

        public bool IsRecording => State == VideoRecordingControlWindowState.Recording;

        public string StartToolTip => Resources.VideoRecording_StartToolTip;

        /// <summary>
        /// The hotkey suffix comes from Settings on every read, so each tooltip shows the currently
        /// configured key.
        /// </summary>
        public string StopToolTip => Resources.VideoRecording_StopToolTip + Settings.RecordVideoHotkey.ToDisplaySuffix();

        public string PauseButtonText => Paused ? Resources.VideoRecording_ResumeButtonText : Resources.VideoRecording_PauseButtonText;

        public string PauseToolTip => (Paused ? Resources.VideoRecording_ResumeToolTip : Resources.VideoRecording_PauseToolTip)
            + Settings.PauseVideoHotkey.ToDisplaySuffix();

        public string DrawToolTip => Resources.VideoRecording_ExpandDrawingPanelToolTip + Settings.DrawOnVideoHotkey.ToDisplaySuffix();

        public VideoRecordingControlWindowVM(
            Settings settings,
            SelectAudioDevicesVM selectAudioDevicesVM,
            SelectCameraDevicesVM selectCameraDevicesVM,
            AudioLevelMeter inputAudioLevelMeter,
            AudioLevelMeter outputAudioLevelMeter,
            IMediator mediator,
            Func<bool?> cancelConfirmation,
            ILogger<VideoRecordingControlWindowVM> logger)
        {
            Settings = settings;
            SelectAudioDevicesVM = selectAudioDevicesVM;
            SelectCameraDevicesVM = selectCameraDevicesVM;
            InputAudioLevelMeter = inputAudioLevelMeter;
            OutputAudioLevelMeter = outputAudioLevelMeter;
            this.mediator = mediator;
            this.cancelConfirmation = cancelConfirmation;
            this.logger = logger;
            // Starting in Selecting makes Start available and makes Cancel end the session without
            // a prompt; the zero durations set DurationText to "0:00".
            State = VideoRecordingControlWindowState.Selecting;
            UpdateDuration(TimeSpan.Zero, TimeSpan.Zero);
        }

        /// <summary>
        /// Shows the recorded time and, when the module gives one, the length at which it stops the
        /// recording, e.g. "1:05 / 5:00".
        /// </summary>
        public void UpdateDuration(TimeSpan duration, TimeSpan maxDuration)
        {
            // A zero or negative maxDuration shows the elapsed time alone, e.g. 42 seconds gives
            // "0:42".
            DurationText = maxDuration > TimeSpan.Zero ? FormatDuration(duration) + " / " + FormatDuration(maxDuration) : FormatDuration(duration);
        }

        public void SetPauseState(bool paused)
        {
            // The toggle commands do not touch Paused, so the pause button only changes after the
            // recorder's state is reported through this method.
            Paused = paused;
        }

        /// <summary>
        /// Under one hour, 23:45 shows as "23:45"; from one hour on, 1:05:03 shows as "1:05:03".
        /// </summary>
        private static string FormatDuration(TimeSpan value)
        {
            // The hour check uses ticks: 59:59 stays "59:59", while exactly one hour becomes
            // "1:00:00".
            return value.ToString(value.Ticks < TimeSpan.TicksPerHour ? "m\\:ss" : "h\\:mm\\:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Start is available only while the area is still being selected.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanExecuteStart))]
        private void Start()
        {
            logger.LogInformation("Control window: start video");
            // Start only changes state, with no mediator call; leaving Selecting makes
            // CanExecuteStart false.
            State = VideoRecordingControlWindowState.Recording;
        }

        private bool CanExecuteStart()
        {
            return State == VideoRecordingControlWindowState.Selecting;
        }

        [RelayCommand]
        private Task Stop()
        {
            logger.LogInformation("Control window: stop video");
            // Returning the Task keeps the generated async command running until the mediator has
            // handled the stop.
            return mediator.Send(new StopVideoRecordingCommand());
        }

        [RelayCommand]
        private Task TogglePause()
        {
            logger.LogInformation("Control window: pause/resume video");
            return mediator.Send(new ToggleVideoRecordingPauseCommand());
        }

        [RelayCommand]
        private Task ToggleDrawing()
        {
            return mediator.Send(new ToggleVideoRecordingDrawingCommand());
        }

        /// <summary>
        /// While selecting, cancel ends the session. While recording, the recording is paused for
        /// the confirmation and deleted on Yes; on No it is resumed if it was paused here.
        /// </summary>
        [RelayCommand]
        private async Task Cancel()
        {
            if (State == VideoRecordingControlWindowState.Selecting)
            {
                State = VideoRecordingControlWindowState.Canceled;
                return;
            }

            logger.LogInformation("Control window: cancel video");
            // Captured before pausing, so that after a No only a pause made by this cancel is
            // undone.
            var wasPaused = Paused;
            if (!wasPaused)
            {
                // The recording is paused before the prompt appears, so nothing is captured while
                // the user decides.
                await mediator.Send(new ToggleVideoRecordingPauseCommand());
            }

            // Null means the session was closed while the confirmation was open.
            var confirmed = cancelConfirmation();
            if (confirmed == true)
            {
                await mediator.Send(new CancelVideoRecordingCommand());
            }
            else if (confirmed == false && !wasPaused && Paused)
            {
                await mediator.Send(new ToggleVideoRecordingPauseCommand());
            }
        }
    }
}
