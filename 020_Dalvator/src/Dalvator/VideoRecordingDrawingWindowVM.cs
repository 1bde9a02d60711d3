/*
 * Backs the drawing panel shown while a video is recorded. It offers three tool groups, each
 * pairing two drawing tools over one shared DrawingWindowVM, plus an expanded flag and an
 * auto-clear slider, all seeded from the settings. Changes write back to the shared Settings
 * object: expansion is saved at once, while the slider value is saved only when its drop-down
 * closes. Tooltips are refreshed when the hotkey setting changes, and Detach must be called to
 * drop the settings subscription.
 */
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Dalvator.Commands;
using MediatR;

namespace Dalvator
{
    public partial class VideoRecordingDrawingWindowVM : LocalizableObservableObject
    {
        /// <summary>
        /// Slider position that means auto-clear is off; any other position is read as a number of
        /// seconds and stored, while this one is stored as null.
        /// </summary>
        public const double AutoClearOffSliderValue = 11;

        private readonly SettingsManager settingsManager;
        private readonly Settings settings;
        private readonly IMediator mediator;

        public DrawingWindowVM DrawingWindowVM { get; }
        public DrawingToolGroupVM ArrowToolGroup { get; }
        public DrawingToolGroupVM PencilToolGroup { get; }
        public DrawingToolGroupVM ShapeToolGroup { get; }

        [ObservableProperty]
        private bool expanded;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(AutoClearEnabled))]
        [NotifyPropertyChangedFor(nameof(AutoClearText))]
        private double autoClearSliderValue;

        [ObservableProperty]
        private bool autoClearDropDownOpen;

        /// <summary>
        /// For example, a slider value of 11 gives false and 5 gives true.
        /// </summary>
        public bool AutoClearEnabled => AutoClearSliderValue != AutoClearOffSliderValue;

        public string AutoClearText
        {
            get
            {
                if (!AutoClearEnabled)
                {
                    return Properties.Resources.VideoRecording_AutoClearDrawings_OffText;
                }
                // The slider value is truncated by the int cast, so 7.6 is shown as 7 seconds.
                return string.Format(
                    Properties.Resources.VideoRecording_AutoClearDrawings_AfterSecondsText,
                    (int)AutoClearSliderValue
                );
            }
        }

        /// <summary>
        /// The hotkey suffix is read from the current settings on every get, so raising
        /// PropertyChanged after a hotkey change is enough to refresh both tooltips.
        /// </summary>
        public string ExpandToolTip => Properties.Resources.VideoRecording_ExpandDrawingPanelToolTip
            + settings.DrawOnVideoHotkey.ToDisplaySuffix();
        public string CollapseToolTip => Properties.Resources.VideoRecording_CollapseDrawingPanelToolTip
            + settings.DrawOnVideoHotkey.ToDisplaySuffix();

        public string AutoClearToolTip => Properties.Resources.VideoRecording_AutoClearDrawingsToolTip;

        public VideoRecordingDrawingWindowVM(
            SettingsManager settingsManager,
            IMediator mediator,
            DrawingWindowVM drawingWindowVM
        )
        {
            this.settingsManager = settingsManager;
            settings = settingsManager.Settings;
            this.mediator = mediator;

            DrawingWindowVM = drawingWindowVM;

            ArrowToolGroup = new DrawingToolGroupVM(drawingWindowVM, DrawingTool.Arrow, DrawingTool.Line);
            PencilToolGroup = new DrawingToolGroupVM(drawingWindowVM, DrawingTool.Pencil, DrawingTool.Marker);
            ShapeToolGroup = new DrawingToolGroupVM(drawingWindowVM, DrawingTool.Rectangle, DrawingTool.Oval);

            // Backing fields are assigned directly so the generated On...Changed hooks do not run
            // and do not write or save settings during construction.
            expanded = settings.VideoDrawingPanelExpanded;
            autoClearSliderValue = settings.VideoDrawingAutoClearSeconds ?? AutoClearOffSliderValue;

            settingsManager.SettingsChanged += SettingsManager_SettingsChanged;
        }

        private void SettingsManager_SettingsChanged(object? sender, SettingsChangedEventArgs e)
        {
            // The settings may be updated from the options in the settings window while a recording is ongoing
            // Especially DrawOnVideoHotkey should be displayed as up-to-date as possible
            if (e.Old.DrawOnVideoHotkey != e.New.DrawOnVideoHotkey)
            {
                OnPropertyChanged(nameof(ExpandToolTip));
                OnPropertyChanged(nameof(CollapseToolTip));
            }
        }

        /// <summary>
        /// Removes the handler added in the constructor; otherwise the settings manager keeps this
        /// view model reachable and keeps calling it.
        /// </summary>
        public void Detach()
        {
            settingsManager.SettingsChanged -= SettingsManager_SettingsChanged;
        }

        [RelayCommand]
        private Task ToggleExpanded()
        {
            // Expanded is not flipped here; a ToggleVideoRecordingDrawingCommand is sent through
            // the mediator, and the returned task makes the generated command asynchronous.
            return mediator.Send(new ToggleVideoRecordingDrawingCommand());
        }

        partial void OnExpandedChanged(bool value)
        {
            settings.VideoDrawingPanelExpanded = value;
            settingsManager.SaveSettings();
        }

        partial void OnAutoClearSliderValueChanged(double value)
        {
            // This only updates the settings in memory, for example 4.0 becomes 4 and 11 becomes
            // null; saving waits until the drop-down closes, so dragging the slider does not save
            // on every step.
            settings.VideoDrawingAutoClearSeconds = value != AutoClearOffSliderValue ? (int)value : null;
        }

        partial void OnAutoClearDropDownOpenChanged(bool value)
        {
            if (!value)
            {
                // After the drop down has been closed, persist the new value as a setting
                settingsManager.SaveSettings();
            }
        }
    }
}
