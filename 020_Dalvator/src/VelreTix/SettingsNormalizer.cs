/*
 * Repairs a Settings object in place, checking a fixed list of settings one after another. A
 * malformed or out-of-range value is replaced by a corrected or default value, and every
 * replacement goes through NormalizeValue, which assigns it and logs a warning with the old and
 * new values. A setting that already holds its expected value is left alone and produces no log
 * entry. The hotkey checks share one set, so duplicates are found across all six hotkeys in a
 * fixed order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Extensions.Logging;
using MoreLinq.Extensions;
using VelreTix.PluginSystem;
using Common;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using System.Reflection;
using System.IO;

namespace VelreTix
{
    using ILogger = Microsoft.Extensions.Logging.ILogger;

    public class SettingsNormalizer
    {
        readonly ILogger logger;

        public SettingsNormalizer(Microsoft.Extensions.Logging.ILogger<SettingsNormalizer> logger)
        {
            this.logger = logger;
        }

        public void Normalize(Settings settings)
        {
            // An id that parses but has spaces or lowercase letters keeps the same GUID in trimmed
            // upper-case form, while an id that fails the braced "B" format gets a fresh random
            // GUID.
            string expectedAppId = settings.AppId.Trim().ToUpperInvariant();

            if(!Guid.TryParseExact(expectedAppId, "B", out var _))
            {
                expectedAppId = Guid.NewGuid().ToString("B").ToUpperInvariant();
            }

            if(settings.AppId != expectedAppId)
            {
                NormalizeValue(v => settings.AppId = v, nameof(settings.AppId), settings.AppId, expectedAppId);
            }

            // Minima returns every level tied for the smallest distance and First keeps the
            // earliest in SupportedLevels order, so with levels 50 and 70 a stored 60 becomes 50;
            // First throws if SupportedLevels is empty.
            int expectedJpegQualityLevel = JpegQualityLevelsProvider.SupportedLevels.Minima(x => Math.Abs(x - settings.JpegQualityLevel)).First();

            if (settings.JpegQualityLevel != expectedJpegQualityLevel)
            {
                NormalizeValue(v => settings.JpegQualityLevel = v, nameof(settings.JpegQualityLevel), settings.JpegQualityLevel, expectedJpegQualityLevel);
            }

            if(!VideoQualityLevelsProvider.SupportedLevels.Contains(settings.VideoQualityLevel))
            {
                NormalizeValue(v => settings.VideoQualityLevel = v, nameof(settings.VideoQualityLevel), settings.VideoQualityLevel, VideoQualityLevel.HD);
            }

            var expectedSaveType = settings.ScreenshotSaveType;

            if (!expectedSaveType.AreFlagsDefined())
            {
                expectedSaveType = ScreenshotSaveType.Cloud;
            }

            // Cloud and Clipboard are kept mutually exclusive; since Clipboard is known to be set
            // here, XOR clears only that bit and keeps Cloud and any other flags.
            if (expectedSaveType.HasFlag(ScreenshotSaveType.Cloud) && expectedSaveType.HasFlag(ScreenshotSaveType.Clipboard))
            {
                expectedSaveType ^= ScreenshotSaveType.Clipboard;
            }

            if (settings.ScreenshotSaveType != expectedSaveType)
            {
                NormalizeValue(v => settings.ScreenshotSaveType = v, nameof(settings.ScreenshotSaveType), settings.ScreenshotSaveType, expectedSaveType);
            }

            if (!Enum.IsDefined(typeof(VideoSaveType), settings.VideoSaveType))
            {
                NormalizeValue(v => settings.VideoSaveType = v, nameof(settings.VideoSaveType), settings.VideoSaveType, VideoSaveType.Cloud);
            }

            // Rect is a value type, so these edits change only a local copy and settings stays
            // untouched until NormalizeValue assigns it.
            var expectedCameraWindowRelativeRect = settings.CameraWindowRelativeRect;

            expectedCameraWindowRelativeRect.X = expectedCameraWindowRelativeRect.X.Clamp(0, 1);
            expectedCameraWindowRelativeRect.Y = expectedCameraWindowRelativeRect.Y.Clamp(0, 1);
            expectedCameraWindowRelativeRect.Width = expectedCameraWindowRelativeRect.Width.Clamp(0, 1);
            expectedCameraWindowRelativeRect.Height = expectedCameraWindowRelativeRect.Height.Clamp(0, 1);

            // Size wins over position: with X 0.8 and Width 0.5 the width stays and X moves back
            // to 0.5 so the rectangle ends at 1.
            if (expectedCameraWindowRelativeRect.X + expectedCameraWindowRelativeRect.Width > 1)
            {
                expectedCameraWindowRelativeRect.X = 1 - expectedCameraWindowRelativeRect.Width;
            }

            if (expectedCameraWindowRelativeRect.Y + expectedCameraWindowRelativeRect.Height > 1)
            {
                expectedCameraWindowRelativeRect.Y = 1 - expectedCameraWindowRelativeRect.Height;
            }

            if (settings.CameraWindowRelativeRect != expectedCameraWindowRelativeRect)
            {
                NormalizeValue(v => settings.CameraWindowRelativeRect = v, nameof(settings.CameraWindowRelativeRect), settings.CameraWindowRelativeRect, expectedCameraWindowRelativeRect);
            }

            string expectedScreenshotSavePath = settings.ScreenshotSavePath;

            try
            {
                // GetFullPath turns a relative path into an absolute one against the current
                // directory and throws on null, empty or invalid input, and any such exception
                // falls back to the Desktop folder.
                expectedScreenshotSavePath = Path.GetFullPath(expectedScreenshotSavePath);
            }
            catch
            {
                expectedScreenshotSavePath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            }

            if(settings.ScreenshotSavePath != expectedScreenshotSavePath)
            {
                NormalizeValue(v => settings.ScreenshotSavePath = v, nameof(settings.ScreenshotSavePath), settings.ScreenshotSavePath, expectedScreenshotSavePath);
            }

            // Uses the same full-path rule and Desktop fallback as the screenshot path above.
            string expectedVideoSavePath = settings.VideoSavePath;

            try
            {
                expectedVideoSavePath = Path.GetFullPath(expectedVideoSavePath);
            }
            catch
            {
                expectedVideoSavePath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            }

            if (settings.VideoSavePath != expectedVideoSavePath)
            {
                NormalizeValue(v => settings.VideoSavePath = v, nameof(settings.VideoSavePath), settings.VideoSavePath, expectedVideoSavePath);
            }

            // These bounds are the Unix-second range that DateTimeOffset can represent.
            var expectedLastStatsSendDate = settings.LastStatsSendDate.Clamp(-62135596800L, 253402300799L);

            if (settings.LastStatsSendDate != expectedLastStatsSendDate)
            {
                NormalizeValue(v => settings.LastStatsSendDate = v, nameof(settings.LastStatsSendDate), settings.LastStatsSendDate, expectedLastStatsSendDate);
            }

            // Equality in this set follows Hotkey's own Equals and GetHashCode.
            var uniqueHotkeys = new HashSet<Hotkey>();

            // Empty hotkeys are never added, so several may stay empty; a non-empty hotkey equal
            // to an earlier one in this order is cleared, so if Area and Desktop match, Desktop
            // becomes empty.
            if(!settings.AreaScreenshotHotkey.IsEmpty && !uniqueHotkeys.Add(settings.AreaScreenshotHotkey))
            {
                NormalizeValue(v => settings.AreaScreenshotHotkey = v, nameof(settings.AreaScreenshotHotkey), settings.AreaScreenshotHotkey, Hotkey.Empty);
            }

            if (!settings.ActiveWindowScreenshotHotkey.IsEmpty && !uniqueHotkeys.Add(settings.ActiveWindowScreenshotHotkey))
            {
                NormalizeValue(v => settings.ActiveWindowScreenshotHotkey = v, nameof(settings.ActiveWindowScreenshotHotkey), settings.ActiveWindowScreenshotHotkey, Hotkey.Empty);
            }

            if(!settings.ActiveMonitorScreenshotHotkey.IsEmpty && !uniqueHotkeys.Add(settings.ActiveMonitorScreenshotHotkey))
            {
                NormalizeValue(v => settings.ActiveMonitorScreenshotHotkey = v, nameof(settings.ActiveMonitorScreenshotHotkey), settings.ActiveMonitorScreenshotHotkey, Hotkey.Empty);
            }

            if(!settings.DesktopScreenshotHotkey.IsEmpty && !uniqueHotkeys.Add(settings.DesktopScreenshotHotkey))
            {
                NormalizeValue(v => settings.DesktopScreenshotHotkey = v, nameof(settings.DesktopScreenshotHotkey), settings.DesktopScreenshotHotkey, Hotkey.Empty);
            }

            if (!settings.RecordVideoHotkey.IsEmpty && !uniqueHotkeys.Add(settings.RecordVideoHotkey))
            {
                NormalizeValue(v => settings.RecordVideoHotkey = v, nameof(settings.RecordVideoHotkey), settings.RecordVideoHotkey, Hotkey.Empty);
            }

            if (!settings.PauseVideoHotkey.IsEmpty && !uniqueHotkeys.Add(settings.PauseVideoHotkey))
            {
                NormalizeValue(v => settings.PauseVideoHotkey = v, nameof(settings.PauseVideoHotkey), settings.PauseVideoHotkey, Hotkey.Empty);
            }
        }

        void NormalizeValue<T>(Action<T> setValue, string settingName, T oldValue, T newValue)
        {
            // The value is assigned before the warning is logged, and the template's named
            // placeholders carry the setting name and both values as structured log fields.
            setValue(newValue);
            logger.LogWarning("Setting '{settingName}' normalized: '{oldValue}' -> '{newValue}'", settingName, oldValue, newValue);
        }
    }
}
