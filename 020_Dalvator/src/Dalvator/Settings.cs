/*
 * Holds the user's saved preferences as one JSON-mapped object. Each property's initializer
 * supplies its default when a Settings is constructed, and the JsonProperty key names the field in
 * the stored data. Several members use custom converters for enums, templates, user, license and
 * date values. Two geometry types sit side by side: System.Windows.Rect with double coordinates
 * and System.Drawing.Rectangle with integer ones.
 */
using Dalvator.Properties;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Color = System.Windows.Media.Color;

namespace Dalvator
{
    [UIThread]
    public sealed class Settings
    {
        /// <summary>
        /// The "B" format gives a braced, hyphenated GUID, uppercased. A fresh value is generated
        /// on every construction, so a stable id exists only once one is read back from the stored
        /// "app_id".
        /// </summary>
        [JsonProperty("app_id"), Obsolete("Для доступа к данному свойству предназначен класс AppInfoProvider.")]
        public string AppId { get; set; } = Guid.NewGuid().ToString("B").ToUpperInvariant();
        /// <summary>
        /// The JSON key strings are the stored format. Renaming a key, even to correct its
        /// spelling, means values already saved under the old key are no longer read, and the
        /// initializer default is used instead.
        /// </summary>
        [JsonProperty("language")]
        public string Language { get; set; } = LanguagesProvider.Default;
        [JsonProperty("autostart_on")]
        public bool Autostart { get; set; } = true;

        public const string DefaultDeviceId = "Default";

        /// <summary>
        /// The literal has more digits than a double can hold and parses to exactly 1.0. The
        /// default rect is therefore at relative position (1, 1) with zero width and height.
        /// </summary>
        public static readonly Rect DefaultCameraWindowRelativeRect = new Rect(0.99999999999999999999999999999998, 0.99999999999999999999999999999998, 0, 0);

        [JsonProperty("camera_window_relative_rect")]
        public Rect CameraWindowRelativeRect { get; set; } = DefaultCameraWindowRelativeRect;
        /// <summary>
        /// This has no initializer, so unless the JSON sets it, it holds the enum's default member.
        /// The enum value after the converter type is passed to the converter's constructor.
        /// </summary>
        [JsonProperty("camera_window_shape"), JsonConverter(typeof(SafeStringEnumConverter), VideoRecordingCameraWindowShape.Circle)]
        public VideoRecordingCameraWindowShape CameraWindowShape { get; set; }

        [JsonProperty("capture_cursor")]
        public bool DrawCursorOnScreenshot { get; set; }
        [JsonProperty("capture_cursor_video")]
        public bool DrawCursorOnVideo { get; set; } = true;

        [JsonProperty("capture_camera_device_id")]
        public string CaptureCameraDeviceId { get; set; } = "";
        /// <summary>
        /// This is nullable, so it has three states. A null here stays distinct from false, and
        /// callers must handle that case. The same holds for the two audio mute flags below.
        /// </summary>
        [JsonProperty("is_capture_camera_device_off")]
        public bool? IsCaptureCameraDeviceOff { get; set; }

        /// <summary>
        /// Both audio device ids start as the DefaultDeviceId constant. The camera id starts as an
        /// empty string instead.
        /// </summary>
        [JsonProperty("capture_input_audio_device_id")]
        public string CaptureInputAudioDeviceId { get; set; } = DefaultDeviceId;
        [JsonProperty("is_capture_input_audio_device_muted")]
        public bool? IsCaptureInputAudioDeviceMuted { get; set; }

        [JsonProperty("capture_output_audio_device_id")]
        public string CaptureOutputAudioDeviceId { get; set; } = DefaultDeviceId;
        [JsonProperty("is_capture_output_audio_device_muted")]
        public bool? IsCaptureOutputAudioDeviceMuted { get; set; }

        [JsonProperty("check_for_updates")]
        public bool CheckForUpdates { get; set; } = true;

        [JsonProperty("editor_default_element"), JsonConverter(typeof(SafeStringEnumConverter), EditorDefaultTool.None)]
        public EditorDefaultTool EditorDefaultTool { get; set; }
        [JsonProperty("editor_selected_tool"), JsonConverter(typeof(SafeStringEnumConverter), DrawingTool.None)]
        public DrawingTool EditorSelectedTool { get; set; }
        /// <summary>
        /// The key says radius but the property is a thickness. Both names refer to the same stored
        /// integer, which defaults to 6 with no range check here.
        /// </summary>
        [JsonProperty("editor_pen_radius")]
        public int EditorSelectedLineThickness { get; set; } = 6;
        /// <summary>
        /// Color resolves through the alias to the WPF media type, not System.Drawing.Color.
        /// FromRgb makes the value fully opaque.
        /// </summary>
        [JsonProperty("editor_color")]
        public Color EditorSelectedColor { get; set; } = Color.FromRgb(255, 59, 48);
        [JsonProperty("editor_available_colors")]
        public List<Color> EditorAvailableColors { get; set; } = new List<Color>();

        [JsonProperty("file_uids"), NotLogged]
        public List<string> FileUids { get; set; } = new List<string>();

        [JsonProperty("highlight_mouse_pointer")]
        public bool HighlightMousePointer { get; set; }
        [JsonProperty("highlight_mouse_clicks")]
        public bool HighlightMouseClicks { get; set; } = true;

        /// <summary>
        /// The screenshot and recording activation hotkeys all use the Snapshot key. They differ
        /// only by modifiers: none, Alt, Shift, Control, Alt+Control and Control+Shift. A change
        /// that makes two of them equal would give two actions the same binding.
        /// </summary>
        [JsonProperty("hotkey_region_screenshot")]
        public Hotkey AreaScreenshotHotkey { get; set; } = new Hotkey(Key.Snapshot);

        [JsonProperty("hotkey_active_window_screenshot")]
        public Hotkey ActiveWindowScreenshotHotkey { get; set; } = new Hotkey(ModifierKeys.Alt, Key.Snapshot);
        [JsonProperty("hotkey_full_screenshot")]
        public Hotkey ActiveMonitorScreenshotHotkey { get; set; } = new Hotkey(ModifierKeys.Shift, Key.Snapshot);
        [JsonProperty("hotkey_desktop_screenshot")]
        public Hotkey DesktopScreenshotHotkey { get; set; } = new Hotkey(ModifierKeys.Control, Key.Snapshot);
        [JsonProperty("hotkey_scrolling_capture")]
        public Hotkey ScrollingCaptureHotkey { get; set; } = new Hotkey(ModifierKeys.Alt | ModifierKeys.Control, Key.Snapshot);

        [JsonProperty("hotkey_video_recoding_activation")]
        public Hotkey RecordVideoHotkey { get; set; } = new Hotkey(ModifierKeys.Control | ModifierKeys.Shift, Key.Snapshot);
        [JsonProperty("hotkey_video_recoding_pause")]
        public Hotkey PauseVideoHotkey { get; set; } = new Hotkey(ModifierKeys.Shift, Key.Pause);
        [JsonProperty("hotkey_video_recording_drawing")]
        public Hotkey DrawOnVideoHotkey { get; set; } = new Hotkey(ModifierKeys.Control | ModifierKeys.Shift, Key.D);

        /// <summary>
        /// The default is 80. Nothing here limits the range, so any int read from the JSON is kept
        /// as it is.
        /// </summary>
        [JsonProperty("jpeg_quality")]
        public int JpegQualityLevel { get; set; } = 80;

        [JsonProperty("open_screenshot_in_browser")]
        public bool OpenScreenshotInBrowser { get; set; } = true;
        [JsonProperty("open_video_in_browser")]
        public bool OpenVideoInBrowser { get; set; } = true;

        [JsonProperty("play_sound")]
        public bool PlaySound { get; set; } = true;
        [JsonProperty("screenshot_file_type"), JsonConverter(typeof(SafeStringEnumConverter), ScreenshotFileFormat.Jpeg)]
        public ScreenshotFileFormat ScreenshotFileFormat { get; set; } = ScreenshotFileFormat.Jpeg;

        /// <summary>
        /// The Desktop folder path is resolved when the object is constructed, not when a
        /// screenshot is saved. VideoSavePath works the same way.
        /// </summary>
        [JsonProperty("screenshots_path")]
        public string ScreenshotSavePath { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        /// <summary>
        /// The default template comes from a localized resource string, and a dedicated converter
        /// reads and writes it.
        /// </summary>
        [JsonProperty("screenshot_file_name_template"), JsonConverter(typeof(FileNameTemplateJsonConverter))]
        public FileNameTemplate ScreenshotFileNameTemplate { get; set; } = new FileNameTemplate(Resources.Settings_Screenshot_FileNameTemplateDefaultValue);

        /// <summary>
        /// This is a System.Drawing.Rectangle with integer coordinates. It starts as an empty
        /// rectangle at (0, 0) with zero size.
        /// </summary>
        [JsonProperty("screenshot_previously_selected_region")]
        public Rectangle ScreenshotLastSelectionArea { get; set; } = new Rectangle();

        [JsonProperty("select_and_draw_mode")]
        public bool ShouldShowEditor { get; set; } = true;

        [JsonProperty("draw_object_shadows")]
        public bool DrawObjectShadows { get; set; } = true;

        [JsonProperty("show_video_control_panel")]
        public bool ShowVideoControlPanel { get; set; } = true;
        [JsonProperty("show_muted_microphone_warning")]
        public bool ShowMutedMicrophoneWarning { get; set; } = true;

        /// <summary>
        /// The default is 3 seconds. Because the type is nullable, the stored data can also hold
        /// null.
        /// </summary>
        [JsonProperty("video_drawing_auto_clear_seconds")]
        public int? VideoDrawingAutoClearSeconds { get; set; } = 3;
        [JsonProperty("video_drawing_panel_expanded")]
        public bool VideoDrawingPanelExpanded { get; set; } = true;

        [JsonProperty("silent_mode")]
        public bool SilentMode { get; set; }
        [JsonProperty("start_recording_video_immediately_after_selection")]
        public bool StartRecordingVideoImmediatelyAfterSelection { get; set; }

        [JsonProperty("storage_type")]
        public ScreenshotSaveType ScreenshotSaveType { get; set; } = ScreenshotSaveType.Cloud;

        [JsonProperty("tray_left_click_action"), JsonConverter(typeof(SafeStringEnumConverter), default(TrayClickAction))]
        public TrayClickAction TrayLeftClickAction { get; set; }

        /// <summary>
        /// The default is taken from AppInfoProvider.IsSolvivio at construction time, so it depends
        /// on which app build creates the object.
        /// </summary>
        [JsonProperty("upload_window_title")]
        public bool UploadWindowTitle { get; set; } = AppInfoProvider.IsSolvivio;

        [JsonProperty("use_lr_mouse_for_regio_screenshot")]
        public bool UseMouseForScreenshot { get; set; }
        [JsonProperty("use_lr_mouse_for_video_recording")]
        public bool UseMouseForVideo { get; set; }

        [JsonProperty("use_previously_selected_region")]
        public bool UseLastSelectionArea { get; set; }

        [JsonProperty("use_screenshot_direct_file_link")]
        public bool UseDirectLinkForScreenshot { get; set; }
        [JsonProperty("use_video_direct_file_link")]
        public bool UseDirectLinkForVideo { get; set; }

        [JsonProperty("video_quality_level")]
        public VideoQualityLevel VideoQualityLevel { get; set; } = VideoQualityLevel.HD;

        [JsonProperty("video_save_path")]
        public string VideoSavePath { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        [JsonProperty("video_file_name_template"), JsonConverter(typeof(FileNameTemplateJsonConverter))]
        public FileNameTemplate VideoFileNameTemplate { get; set; } = new FileNameTemplate(Resources.Settings_Video_FileNameTemplateDefaultValue);
        /// <summary>
        /// This has no initializer, so it starts at the enum's default member. ScreenshotSaveType,
        /// by contrast, starts explicitly as Cloud.
        /// </summary>
        [JsonProperty("video_storage_type")]
        public VideoSaveType VideoSaveType { get; set; }

        [JsonProperty("app_user"), JsonConverter(typeof(UserJsonConverter)), NotLogged]
        public User User { get; set; } = new User();
        [JsonProperty("license"), JsonConverter(typeof(LicenseKeyJsonConverter)), NotLogged]
        public LicenseKey LicenseKey { get; set; } = new LicenseKey();
        /// <summary>
        /// DateTime.Today is the local date at midnight. Subtracting one day makes the default the
        /// previous day at 00:00, so a fresh object never looks as if data was already sent today.
        /// </summary>
        [JsonProperty("last_diagnostic_data_sent_day"), JsonConverter(typeof(DateJsonConverter)), NotLogged]
        public DateTime LastDiagnosticDataSentDay { get; set; } = DateTime.Today.AddDays(-1d);
    }
}
