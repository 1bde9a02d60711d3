/*
 * Design-time view model that starts in Selecting with a 23:45 duration and builds its Settings
 * through GetSettings.
 */
using System;

namespace VelreTix
{
    /// <summary>
    /// Для дизайнера
    /// </summary>
    public class VideoRecordingControlWindowDesignVM : VideoRecordingControlWindowVM
    {
        public VideoRecordingControlWindowDesignVM() : base(GetSettings(), null, null)
        {
            State = VideoRecordingControlWindowState.Selecting;
            Duration = TimeSpan.Parse("00:23:45");
        }

        private static Settings GetSettings()
        {
            var s = new Settings();
            // The returned instance is discarded; only the call with s is needed.
            _ = SelectAudioDevicesVM.CreateInstance(s);
            return s;
        }
    }
}
