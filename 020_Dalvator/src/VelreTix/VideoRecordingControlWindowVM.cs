using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using VelreTix.Forms;
using VelreTix.UseCases;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelreTix
{
    /// <summary>
    /// <see cref="VideoRecordingControlWindow"/>
    /// </summary>
    public partial class VideoRecordingControlWindowVM: ObservableObject
    {
        private readonly IIPCProxy videoModule;
        private readonly Func<bool> cancelConfirmation;

        public Settings Settings { get; }
        public SelectAudioDevicesVM SelectAudioDevicesVM => SelectAudioDevicesVM.Instance;

        [ObservableProperty]
        private VideoRecordingControlWindowState state;

        [ObservableProperty]
        private double windowObservedWidth;

        [ObservableProperty]
        private double windowObservedHeight;

        /// <summary>
        /// Starts at MinValue so that setting Zero in the constructor is a real change and fills
        /// DurationText and DurationWidth.
        /// </summary>
        [ObservableProperty]
        private TimeSpan duration = TimeSpan.MinValue;

        [ObservableProperty]
        private String durationText;

        [ObservableProperty]
        private Int32 durationWidth;

        [ObservableProperty]
        private Boolean paused;

        public String StartToolTip => "Начать запись (Enter)";

        public String SelectInputAudioDeviceToolTip => "Выбрать микрофон";

        public String SelectOutputAudioDeviceToolTip => "Выбрать источник системного звука";

        public String StopToolTip => "Завершить запись" + GetReadableHotkeys(Settings.RecordVideoHotkeys);

        public String PauseToolTip => "Пауза" + GetReadableHotkeys(Settings.PauseVideoHotkeys);

        public String ResumeToolTip => "Продолжить запись" + GetReadableHotkeys(Settings.PauseVideoHotkeys);

        public String CancelToolTip => "Отменить запись";


        public event EventHandler<EventArgs> AllScreenSelectionRequested;


        public VideoRecordingControlWindowVM(Settings settings, IIPCProxy videoModule, Func<Boolean> cancelConfirmation)
        {
            Settings = settings;
            this.videoModule = videoModule;
            this.cancelConfirmation = cancelConfirmation;
            State = VideoRecordingControlWindowState.Selecting;
            Duration = TimeSpan.Zero;
        }

        public void UpdateDuration(TimeSpan duration)
        {
            Duration = duration;
        }

        public void SetPauseState(Boolean paused)
        {
            Paused = paused;
        }

        /// <summary>
        /// Null or empty sets give an empty suffix. Otherwise the readable keys are joined with "+"
        /// inside parentheses after a leading space.
        /// </summary>
        private static String GetReadableHotkeys(HashSet<System.Windows.Forms.Keys> hotkeys)
        {
            return (hotkeys?.Count > 0) ? " (" + String.Join("+", HKCapturingTextBox.GetReadableKeys(hotkeys)) + ")" : "";
        }


        /// <summary>
        /// Start, SelectAllScreen and CancelSelection are available only while the area is still
        /// being selected.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanExecuteStart))]
        private void Start()
        {
            AppLogger.Logger.Info("ControlWindow: On start video");
            State = VideoRecordingControlWindowState.Recording;
        }

        private bool CanExecuteStart()
        {
            return State == VideoRecordingControlWindowState.Selecting;
        }

        [RelayCommand(CanExecute = nameof(CanExecuteSelectAllScreen))]
        private void SelectAllScreen()
        {
            AllScreenSelectionRequested?.Invoke(this, EventArgs.Empty);
        }

        private bool CanExecuteSelectAllScreen()
        {
            return State == VideoRecordingControlWindowState.Selecting;
        }

        [RelayCommand(CanExecute = nameof(CanExecuteCancelSelection))]
        private void CancelSelection()
        {
            State = VideoRecordingControlWindowState.Canceled;
        }

        private bool CanExecuteCancelSelection()
        {
            return State == VideoRecordingControlWindowState.Selecting;
        }

        [RelayCommand]
        private Task Stop()
        {
            AppLogger.Logger.Info("ControlWindow: On stop video");
            return new StopRecordingAndSaveVideoUseCase(videoModule).Execute();
        }

        [RelayCommand]
        private Task PauseResume()
        {
            AppLogger.Logger.Info("ControlWindow: On pause/resume video");
            return new PauseVideoUseCase(videoModule).Execute();
        }

        [RelayCommand]
        private async Task Cancel()
        {
            AppLogger.Logger.Info("ControlWindow: On cancel video");

            // Pause first so that nothing is recorded while the confirmation is shown.
            var wasPaused = Paused;

            if (!wasPaused)
            {
                await new PauseVideoUseCase(videoModule).Execute();
            }

            // A null confirmation delegate counts as consent, so the recording is deleted without
            // asking.
            if (cancelConfirmation?.Invoke() != false)
            {
                await new CancelRecordingAndDeleteVideoUseCase(videoModule).Execute();
            }
            else if (!wasPaused && Paused)
            {
                // PauseVideoUseCase toggles the pause, since PauseResume uses it for both
                // directions, so calling it again resumes. This runs only if this method did the
                // pausing and the pause took effect.
                await new PauseVideoUseCase(videoModule).Execute();
            }
        }

        partial void OnDurationChanged(TimeSpan value)
        {
            // Under one hour, 23:45 shows as "23:45" at width 30. From one hour on, 1:05:03 shows
            // as "1:05:03" at width 45.
            if (value.Ticks < TimeSpan.TicksPerMinute * 60)
            {
                DurationText = value.ToString("m\\:ss", System.Globalization.CultureInfo.InvariantCulture);
                DurationWidth = 30;
            }
            else
            {
                DurationText = value.ToString("h\\:mm\\:ss", System.Globalization.CultureInfo.InvariantCulture);
                DurationWidth = 45;
            }
        }
    }
}
