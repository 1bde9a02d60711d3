/*
 * Repairs a freshly deserialized Settings object in place, replacing out-of-range, unsupported or
 * legacy values with usable ones and logging each replacement as a warning through NormalizeValue.
 * The app id is synchronized with the trial state: an id already stored there wins; otherwise the
 * id from the settings is tidied or regenerated, written into the trial state and saved. The
 * remaining checks are independent except for the hotkeys, where order matters because an earlier
 * hotkey claims a combination before a later duplicate is cleared. SettingsStorage.Load calls
 * Normalize right after deserialization.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

using Microsoft.Extensions.Logging;

using static MoreLinq.Extensions.MinimaExtension;

using Common;

namespace Dalvator {
    public class SettingsNormalizer {
        /// <summary>
        /// Markers that older settings stored in place of real device ids; Normalize rewrites them
        /// into current values plus flags.
        /// </summary>
        private const string LegacyNoCameraDeviceId = "NoCamera";
        private const string LegacyNoSoundDeviceId = "NoSound";
        private const string LegacyDefaultConsoleDeviceId = "DefaultConsole";
        private const string LegacyDefaultCommunicationsDeviceId = "DefaultCommunications";

        private readonly TrialStateManager trialStateManager;
        private readonly Microsoft.Extensions.Logging.ILogger logger;

        public SettingsNormalizer(TrialStateManager trialStateManager, Microsoft.Extensions.Logging.ILogger<SettingsNormalizer> logger) {
            this.trialStateManager = trialStateManager;
            this.logger = logger;
        }

        /// <summary>
        /// Mutates the given settings, and may also update and save the trial state when that state
        /// has no app id yet.
        /// </summary>
        public void Normalize(Settings settings) {
            var appId = trialStateManager.State.AppId;

            // An id already in the trial state is copied over without a warning, even when the
            // settings held a different one.
            if(!string.IsNullOrEmpty(appId)) {
                settings.AppId = appId;
            }
            else {
                // Only a braced GUID ("B" format) is kept, trimmed and uppercased, so "
                // {0f8fad5b-d9cb-469f-a165-70867728950e}" becomes
                // "{0F8FAD5B-D9CB-469F-A165-70867728950E}"; anything else, including an empty
                // string, is replaced by a new GUID in the same form.
                appId = settings.AppId.Trim().ToUpperInvariant();
                if(!Guid.TryParseExact(appId, "B", out _)) {
                    appId = Guid.NewGuid().ToString("B").ToUpperInvariant();
                }

                if(settings.AppId != appId) {
                    NormalizeValue(v => settings.AppId = v, nameof(settings.AppId), settings.AppId, appId);
                }
                // The id is stored and saved even when it did not change, so the trial-state
                // branch is taken on later runs.
                trialStateManager.State.AppId = appId;
                trialStateManager.SaveState();
            }

            if(!LanguagesProvider.SupportedLanguages.Contains(settings.Language)) {
                NormalizeValue(v => settings.Language = v, nameof(settings.Language), settings.Language, LanguagesProvider.Default);
            }

            // Snaps to the nearest supported level; Minima yields every level at the smallest
            // distance, and First takes the earliest in SupportedLevels order, so with levels 70,
            // 80 and 90 a stored 75 ties and becomes 70.
            var nearestJpegQuality = JpegQualityLevelsProvider.SupportedLevels
                .Minima(x => Math.Abs(x - settings.JpegQualityLevel))
                .First();
            if(settings.JpegQualityLevel != nearestJpegQuality) {
                NormalizeValue(
                    v => settings.JpegQualityLevel = v, nameof(settings.JpegQualityLevel), settings.JpegQualityLevel, nearestJpegQuality);
            }

            // Any level outside the supported list falls back to HD rather than to the nearest
            // level.
            if(!VideoQualityLevelsProvider.SupportedLevels.Contains(settings.VideoQualityLevel)) {
                NormalizeValue(
                    v => settings.VideoQualityLevel = v, nameof(settings.VideoQualityLevel), settings.VideoQualityLevel, VideoQualityLevel.HD);
            }

            // An undefined flag combination resets to Cloud; Cloud together with Clipboard is not
            // kept, and the XOR removes Clipboard, so Cloud | Clipboard becomes Cloud.
            var normalizedScreenshotSaveType = settings.ScreenshotSaveType;

            if(!normalizedScreenshotSaveType.AreFlagsDefined()) {
                normalizedScreenshotSaveType = ScreenshotSaveType.Cloud;
            }
            if(normalizedScreenshotSaveType.HasFlag(ScreenshotSaveType.Cloud) &&
               normalizedScreenshotSaveType.HasFlag(ScreenshotSaveType.Clipboard)) {

                normalizedScreenshotSaveType ^= ScreenshotSaveType.Clipboard;
            }
            if(settings.ScreenshotSaveType != normalizedScreenshotSaveType) {
                NormalizeValue(
                    v => settings.ScreenshotSaveType = v,
                    nameof(settings.ScreenshotSaveType),
                    settings.ScreenshotSaveType,
                    normalizedScreenshotSaveType);
            }

            // Enum.IsDefined accepts only a single named value, so a numeric value with no name,
            // or a combination, falls back to Cloud.
            if(!Enum.IsDefined(typeof(VideoSaveType), settings.VideoSaveType)) {
                NormalizeValue(v => settings.VideoSaveType = v, nameof(settings.VideoSaveType), settings.VideoSaveType, VideoSaveType.Cloud);
            }

            // Null is left alone; a value is clamped to 1..10 seconds, so 0 becomes 1 and 25
            // becomes 10.
            if(settings.VideoDrawingAutoClearSeconds is var videoDrawingAutoClearSeconds and not null) {
                var clampedValue = videoDrawingAutoClearSeconds.Value.Clamp(1, 10);
                if(videoDrawingAutoClearSeconds.Value != clampedValue) {
                    NormalizeValue(
                        v => settings.VideoDrawingAutoClearSeconds = v,
                        nameof(settings.VideoDrawingAutoClearSeconds),
                        videoDrawingAutoClearSeconds.Value,
                        clampedValue);
                }
            }

            // Rect is a struct, so the local copy is edited freely and only assigned back if it
            // differs. Each component is clamped to 0..1, a zero width or height falls back to the
            // default, and the origin is then pulled in so the rectangle fits the unit square: X
            // 0.8 with width 0.5 becomes X 0.5.
            var relativeRect = settings.CameraWindowRelativeRect;
            relativeRect.X = relativeRect.X.Clamp(0d, 1d);
            relativeRect.Y = relativeRect.Y.Clamp(0d, 1d);
            relativeRect.Width = relativeRect.Width.Clamp(0d, 1d);
            relativeRect.Height = relativeRect.Height.Clamp(0d, 1d);
            if(relativeRect.Width <= 0d || relativeRect.Height <= 0d) {
                relativeRect = Settings.DefaultCameraWindowRelativeRect;
            }
            if(relativeRect.X + relativeRect.Width > 1d) {
                relativeRect.X = 1d - relativeRect.Width;
            }
            if(relativeRect.Y + relativeRect.Height > 1d) {
                relativeRect.Y = 1d - relativeRect.Height;
            }
            // Rect inequality compares all four values, so the write and warning happen only when
            // a component actually moved.
            if(settings.CameraWindowRelativeRect != relativeRect) {
                NormalizeValue(
                    v => settings.CameraWindowRelativeRect = v,
                    nameof(settings.CameraWindowRelativeRect),
                    settings.CameraWindowRelativeRect,
                    relativeRect);
            }

            // GetFullPath makes a relative path absolute against the current directory, so "shots"
            // becomes a full path; an empty or invalid path makes it throw, and the desktop folder
            // is used instead.
            var normalizedScreenshotSavePath = settings.ScreenshotSavePath;

            try {
                normalizedScreenshotSavePath = Path.GetFullPath(normalizedScreenshotSavePath);
            }
            catch {
                normalizedScreenshotSavePath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            }

            if(settings.ScreenshotSavePath != normalizedScreenshotSavePath) {
                NormalizeValue(
                    v => settings.ScreenshotSavePath = v,
                    nameof(settings.ScreenshotSavePath),
                    settings.ScreenshotSavePath,
                    normalizedScreenshotSavePath);
            }

            // Same repair as for the screenshot path, with the same desktop fallback.
            var normalizedVideoSavePath = settings.VideoSavePath;

            try {
                normalizedVideoSavePath = Path.GetFullPath(normalizedVideoSavePath);
            }
            catch {
                normalizedVideoSavePath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            }

            if(settings.VideoSavePath != normalizedVideoSavePath) {
                NormalizeValue(
                    v => settings.VideoSavePath = v, nameof(settings.VideoSavePath), settings.VideoSavePath, normalizedVideoSavePath);
            }

            // Hotkeys are registered in the fixed order below; the first one to use a combination
            // keeps it and later duplicates are cleared to Empty. Empty hotkeys are skipped, so
            // several unset hotkeys never clash. If the area and desktop hotkeys match, the
            // desktop one is cleared.
            var existingHotkeys = new HashSet<Hotkey>();

            if(!settings.AreaScreenshotHotkey.IsEmpty && !existingHotkeys.Add(settings.AreaScreenshotHotkey)) {
                NormalizeValue(
                    v => settings.AreaScreenshotHotkey = v, nameof(settings.AreaScreenshotHotkey), settings.AreaScreenshotHotkey, Hotkey.Empty);
            }
            if(!settings.ActiveWindowScreenshotHotkey.IsEmpty && !existingHotkeys.Add(settings.ActiveWindowScreenshotHotkey)) {
                NormalizeValue(
                    v => settings.ActiveWindowScreenshotHotkey = v,
                    nameof(settings.ActiveWindowScreenshotHotkey),
                    settings.ActiveWindowScreenshotHotkey,
                    Hotkey.Empty);
            }
            if(!settings.ActiveMonitorScreenshotHotkey.IsEmpty && !existingHotkeys.Add(settings.ActiveMonitorScreenshotHotkey)) {
                NormalizeValue(
                    v => settings.ActiveMonitorScreenshotHotkey = v,
                    nameof(settings.ActiveMonitorScreenshotHotkey),
                    settings.ActiveMonitorScreenshotHotkey,
                    Hotkey.Empty);
            }
            if(!settings.DesktopScreenshotHotkey.IsEmpty && !existingHotkeys.Add(settings.DesktopScreenshotHotkey)) {
                NormalizeValue(
                    v => settings.DesktopScreenshotHotkey = v,
                    nameof(settings.DesktopScreenshotHotkey),
                    settings.DesktopScreenshotHotkey,
                    Hotkey.Empty);
            }
            if(!settings.ScrollingCaptureHotkey.IsEmpty && !existingHotkeys.Add(settings.ScrollingCaptureHotkey)) {
                NormalizeValue(
                    v => settings.ScrollingCaptureHotkey = v, nameof(settings.ScrollingCaptureHotkey), settings.ScrollingCaptureHotkey, Hotkey.Empty);
            }
            if(!settings.RecordVideoHotkey.IsEmpty && !existingHotkeys.Add(settings.RecordVideoHotkey)) {
                NormalizeValue(
                    v => settings.RecordVideoHotkey = v, nameof(settings.RecordVideoHotkey), settings.RecordVideoHotkey, Hotkey.Empty);
            }
            if(!settings.PauseVideoHotkey.IsEmpty && !existingHotkeys.Add(settings.PauseVideoHotkey)) {
                NormalizeValue(
                    v => settings.PauseVideoHotkey = v, nameof(settings.PauseVideoHotkey), settings.PauseVideoHotkey, Hotkey.Empty);
            }
            if(!settings.DrawOnVideoHotkey.IsEmpty && !existingHotkeys.Add(settings.DrawOnVideoHotkey)) {
                NormalizeValue(
                    v => settings.DrawOnVideoHotkey = v, nameof(settings.DrawOnVideoHotkey), settings.DrawOnVideoHotkey, Hotkey.Empty);
            }

            // The legacy no-camera marker becomes an empty id plus the off flag, so the user's
            // choice survives as a flag.
            if(settings.CaptureCameraDeviceId == LegacyNoCameraDeviceId) {
                NormalizeValue(
                    v => settings.CaptureCameraDeviceId = v,
                    nameof(settings.CaptureCameraDeviceId),
                    settings.CaptureCameraDeviceId,
                    "");
                // The flag is set directly and is not logged; only the id replacement produces a
                // warning.
                settings.IsCaptureCameraDeviceOff = true;
            }

            // Legacy no-sound becomes "Default" with the muted flag set; the legacy console and
            // communications markers become "Default" without muting.
            if(settings.CaptureInputAudioDeviceId == LegacyNoSoundDeviceId) {
                NormalizeValue(
                    v => settings.CaptureInputAudioDeviceId = v,
                    nameof(settings.CaptureInputAudioDeviceId),
                    settings.CaptureInputAudioDeviceId,
                    "Default");
                settings.IsCaptureInputAudioDeviceMuted = true;
            }
            else if(settings.CaptureInputAudioDeviceId is LegacyDefaultConsoleDeviceId or LegacyDefaultCommunicationsDeviceId) {
                NormalizeValue(
                    v => settings.CaptureInputAudioDeviceId = v,
                    nameof(settings.CaptureInputAudioDeviceId),
                    settings.CaptureInputAudioDeviceId,
                    "Default");
            }

            // The output device follows the same mapping as the input device.
            if(settings.CaptureOutputAudioDeviceId == LegacyNoSoundDeviceId) {
                NormalizeValue(
                    v => settings.CaptureOutputAudioDeviceId = v,
                    nameof(settings.CaptureOutputAudioDeviceId),
                    settings.CaptureOutputAudioDeviceId,
                    "Default");
                settings.IsCaptureOutputAudioDeviceMuted = true;
            }
            else if(settings.CaptureOutputAudioDeviceId is LegacyDefaultConsoleDeviceId or LegacyDefaultCommunicationsDeviceId) {
                NormalizeValue(
                    v => settings.CaptureOutputAudioDeviceId = v,
                    nameof(settings.CaptureOutputAudioDeviceId),
                    settings.CaptureOutputAudioDeviceId,
                    "Default");
            }
        }

        /// <summary>
        /// The value is set before logging, so every warning describes a change that has already
        /// been applied.
        /// </summary>
        private void NormalizeValue<T>(Action<T> setValue, string settingName, T oldValue, T newValue) {
            setValue(newValue);
            logger.LogWarning("Setting '{settingName}' normalized: '{oldValue}' -> '{newValue}'", settingName, oldValue, newValue);
        }
    }
}
