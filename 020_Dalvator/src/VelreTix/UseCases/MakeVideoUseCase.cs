/*
 * Runs one screen recording, from area selection to saving. The user picks an area, its size is
 * trimmed to even numbers, and the tray icon switches to a stop icon.
 * StartRecordVideoSlaveAppCommand then runs with limits taken from settings and pro status, and a
 * true result hands the file to SaveFileUseCase. One static semaphore, shared with
 * SingletonCommandBase through the Semaphore override, lets only one run proceed at a time across
 * all instances. IsRecording marks the time spent inside the start command. Failures are logged
 * and reported through notifyUserAction, and the original tray icon is put back at the end.
 */
using VelreTix.Properties;
using VelreTix.SkrSlaveApp;
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace VelreTix.UseCases
{
    /// <summary>
    /// Start of stop video capturing process
    /// </summary>
    internal class MakeVideoUseCase : SingletonCommandBase
    {
        private readonly Form _parent;
        private readonly Settings _settings;
        /// <summary>
        /// Static, so every instance shares it. SingletonCommandBase waits on it with a zero
        /// timeout, so a second Execute while one run is active returns at once.
        /// </summary>
        private static SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        private NotificationService _notificationService;
        private bool _proUser;
        private readonly IIPCProxy _videoModule;
        private readonly IIPCProxy _regionProvider;
        private readonly Action<bool, string, Action> notifyUserAction;

        /// <summary>
        /// True while a run holds the semaphore, which covers area selection and saving as well as
        /// recording.
        /// </summary>
        public static bool IsActive { get => _semaphore.CurrentCount == 0; }

        private static int _isRecording = 0;
        /// <summary>
        /// Stored as an int and accessed through Interlocked, so a read from another thread sees
        /// the latest value; CompareExchange with 0 and 0 only reads.
        /// </summary>
        public static bool IsRecording { get => Interlocked.CompareExchange(ref _isRecording, 0, 0) != 0; private set => Interlocked.Exchange(ref _isRecording, Convert.ToInt32(value)); }
        protected override SemaphoreSlim Semaphore { get; } = _semaphore;

        /// <summary>
        /// Instance of use case.
        /// </summary>
        /// <param name="proUser">indicates that current user has PRO subscription active</param>
        public MakeVideoUseCase(
            Form parent,
            Settings settings,
            bool proUser,
            NotificationService notificationService,
            IIPCProxy videoModule,
            IIPCProxy regionProvider,
            Action<bool, string, Action> notifyUserAction)
        {
            _parent = parent;
            _settings = settings;
            _notificationService = notificationService;
            _videoModule = videoModule;
            _regionProvider = regionProvider;
            this.notifyUserAction = notifyUserAction;
            _proUser = proUser;
        }
        protected override async Task _ExecuteSingle()
        {
            IsRecording = false;
            // Captured before anything changes the icon, so it can be restored after success,
            // cancel or failure alike.
            Icon originalIcon = _notificationService.Icon;
            try
            {
                var videoRegion = await VideoRecordingUI.Instance .SelectVideoRecordingArea(_settings, _videoModule);

                // A null result means area selection ended without an area; it is logged as a
                // cancel.
                if (videoRegion != null)
                {

                    var fileName = GetFileName();
                    var savePath = GetVideoFileSavePath(fileName + ".mp4");

                    // Only the size changes: for a 1281x721 area, the command receives width 1280
                    // and height 720 with the same left and top.
                    var adjustedVideoRegion = AdjustRegionToFactorOfTwo(videoRegion.RecordingArea);

                    bool success;
                    try
                    {
                        ShowRecordingIcon();
                        IsRecording = true;
                        // GetMaxResolution and GetMaxFps are evaluated here, after the icon and
                        // flag are set, so an unknown quality level still passes through the
                        // finally below.
                        success = await new StartRecordVideoSlaveAppCommand(_videoModule,
                                                                                videoRegion.MonitorName,
                                                                                adjustedVideoRegion.Left,
                                                                                adjustedVideoRegion.Top,
                                                                                adjustedVideoRegion.Width,
                                                                                adjustedVideoRegion.Height,
                                                                                GetMaxResolution(),
                                                                                GetMaxFps(),
                                                                                savePath,
                                                                                _settings.CaptureInputAudioDeviceId,
                                                                                _settings.CaptureOutputAudioDeviceId,
                                                                                GetMaxRecordTimeInMinutes(),
                                                                                _settings.CaptureCursorVideo).Execute();
                    }
                    finally
                    {
                        // Runs on cancel, error or success, so the flag and the recording UI are
                        // reset whether the start command returns or throws.
                        IsRecording = false;
                        VideoRecordingUI.Instance.Hide();
                    }

                    // False means the child reported a cancel; the file is then neither described
                    // nor saved.
                    if (success)
                    {
                        var file = new SkrFileInfo();
                        file.Name = fileName;
                        file.Ext = ".mp4";
                        file.Type = FileType.Video;
                        file.Path = savePath;

                        var uc = new SaveFileUseCase(_parent, _settings, file, notifyUserAction);

                        await uc.Execute();
                    }
                    else
                    {
                        AppLogger.Logger.Info($"MakeVideoUseCase: Video recording has been canceled");
                    }
                }
                else
                {
                    AppLogger.Logger.Info($"MakeVideoUseCase: Video recording has been canceled on region selection");
                }
            }
            catch (Exception e)
            {
                // Failures from area selection, recording and saving all land here, and the user
                // gets the video error text with the support page action.
                notifyUserAction?.Invoke(true, Resources.ErrorFailedToMakeVideo, CommonActions.OpenSupportPage);
                AppLogger.Logger.Error($"MakeVideoUseCase: Failed while running MakeVideoUseCase:\n{e}");
            }
            // Placed after the try/catch, so the tray icon is restored on every path that reaches
            // the end.
            _notificationService.Icon = originalIcon;
        }

        private void ShowRecordingIcon()
        {
            var resourcePath = "VelreTix.Assets.stop_video.ico";
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourcePath))
            {
                // A missing resource is only logged, and the current icon stays.
                if (stream != null)
                {
                    _notificationService.Icon = new System.Drawing.Icon(stream);
                }
                else
                {
                    AppLogger.Logger.Error($"MakeVideoUseCase: Resource not found: \"{resourcePath}\"");
                }
            }
        }

        private System.Drawing.Rectangle AdjustRegionToFactorOfTwo(System.Drawing.Rectangle region)
        {
            // An odd side is trimmed down by one pixel, never rounded up, so the area does not
            // grow past what was selected.
            if (region.Width % 2 == 0 && region.Height % 2 == 0)
            {
                return region;
            }

            if (region.Width % 2 != 0)
            {
                region.Width -= 1;
            }

            if (region.Height % 2 != 0)
            {
                region.Height -= 1;
            }

            return region;
        }

        /// <summary>
        /// Limit in minutes: without pro, 40 when VideoStorageType is 1 and 5 otherwise; with pro,
        /// 600 and 60.
        /// </summary>
        private int GetMaxRecordTimeInMinutes()
        {
            var time = 0;
            if (!_proUser)
            {
                if (_settings.VideoStorageType == 1)
                {
                    time = 40;
                }
                else
                {
                    time = 5;
                }
            }
            else
            {
                if (_settings.VideoStorageType == 1)
                {
                    time = 600;
                }
                else
                {
                    time = 60;
                }
            }
            return time;
        }

        private string GetVideoFileSavePath(string fileName)
        {
            return Path.Combine(_settings.VideoSavePath, fileName);
        }

        private string GetFileName()
        {
            var time = DateTime.Now;
            // Invariant culture keeps the digits and separators fixed, giving a name of the form
            // prefix-dd-MM-yyyy HHmmss on a 24-hour clock; the caller adds ".mp4".
            var timeStr = time.ToString("dd-MM-yyyy HHmmss", CultureInfo.InvariantCulture);
            return $"Видео-{timeStr}";
        }

        /// <summary>
        /// Low gives 15, medium 25, and max and UHD 30. Any other stored level throws
        /// NotImplementedException, which ends the run through the catch in _ExecuteSingle.
        /// </summary>
        private int GetMaxFps()
        {
            var level = _settings.VideoQualityLevel;
            switch ((Settings.VideoQuality)level)
            {
                case Settings.VideoQuality.VIDEO_QUALITY_LOW:
                    return 15;
                case Settings.VideoQuality.VIDEO_QUALITY_MEDIUM:
                    return 25;
                case Settings.VideoQuality.VIDEO_QUALITY_MAX:
                    return 30;
                case Settings.VideoQuality.VIDEO_QUALITY_UHD:
                    return 30;
                default:
                    throw new NotImplementedException($"FPS for video quality level {level} is not defined ");
            }
        }

        /// <summary>
        /// Returns "480", "720", "1080" or "2160" for low, medium, max and UHD. Other levels throw
        /// the same way as in GetMaxFps.
        /// </summary>
        private string GetMaxResolution()
        {
            var level = _settings.VideoQualityLevel;
            switch ((Settings.VideoQuality)level)
            {
                case Settings.VideoQuality.VIDEO_QUALITY_LOW:
                    return "480";
                case Settings.VideoQuality.VIDEO_QUALITY_MEDIUM:
                    return "720";
                case Settings.VideoQuality.VIDEO_QUALITY_MAX:
                    return "1080";
                case Settings.VideoQuality.VIDEO_QUALITY_UHD:
                    return "2160";
                default:
                    throw new NotImplementedException($"Max resolution for video quality level {level} is not defined ");
            }
        }
    }
}
