/*
 * View model of the camera preview window. It sizes and places the window from a relative rect
 * saved in settings, tracks the window shape, and runs a CameraCapturer whose frames are drawn
 * into a WriteableBitmap. UpdateCameraCapturer builds or rebuilds the capturer, sized to the video
 * area's screen pixels, when CanUpdateCameraCapturer is true and the observed area size or the
 * shape changes. Frames are read on a worker task and copied to the bitmap on the dispatcher. An
 * instance id grows on each replacement, so frames from an old capturer are dropped. Shape changes
 * and the relative rect are written back to settings.
 */
using AudioVideoCore;
using CameraCapture;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Windows.Win32.Foundation;
using Rectangle = System.Drawing.Rectangle;

namespace Dalvator
{
    public partial class VideoRecordingCameraWindowVM : LocalizableObservableObject, IDisposable
    {
        private const double WindowBorderSize = 15.0;

        private readonly ILogger logger;
        private readonly LoggerFactory? loggerFactory;
        private readonly SettingsManager settingsManager;
        private readonly Settings settings;
        private readonly Dispatcher dispatcher;
        private readonly Visual visual;
        private readonly AreaSelectionManager areaSelectionManager;
        private readonly int frameRate;

        public string CameraDeviceId { get; }

        private CameraCapturer? cameraCapturer;
        /// <summary>
        /// Incremented on the dispatcher each time the capturer is replaced; DrawCameraFrame
        /// ignores frames tagged with an older id.
        /// </summary>
        private long cameraCapturerInstanceId;

        /// <summary>
        /// False by default, so no capturer is created until the host enables it after placing the
        /// window.
        /// </summary>
        [ObservableProperty]
        private bool canUpdateCameraCapturer;

        [ObservableProperty]
        private WriteableBitmap? writeableBitmap;

        [ObservableProperty]
        private VideoRecordingCameraWindowState state;

        [ObservableProperty]
        private string? errorMessage;

        // Shape
        [ObservableProperty]
        private double windowAspectRatio;

        [ObservableProperty]
        private double windowMinWidth;

        [ObservableProperty]
        private double windowMinHeight;

        // Needed to figure the size of the bitmap
        [ObservableProperty]
        private double videoAreaObservedWidth;

        [ObservableProperty]
        private double videoAreaObservedHeight;

        [ObservableProperty]
        private VideoRecordingCameraWindowShape windowShape;

        public VideoRecordingCameraWindowVM(
            SettingsManager settingsManager,
            Dispatcher dispatcher,
            Visual visual,
            AreaSelectionManager areaSelectionManager,
            string cameraDeviceId,
            int frameRate,
            LoggerFactory? loggerFactory)
        {
            this.settingsManager = settingsManager;
            settings = settingsManager.Settings;
            this.dispatcher = dispatcher;
            this.visual = visual;
            this.areaSelectionManager = areaSelectionManager;

            CameraDeviceId = cameraDeviceId;
            this.frameRate = frameRate;

            this.loggerFactory = loggerFactory;
            logger = (ILogger?)loggerFactory?.CreateLogger<VideoRecordingCameraWindowVM>() ?? NullLogger.Instance;

            WindowShape = settings.CameraWindowShape;
            // Called explicitly because the generated hook runs only when the value changes, which
            // it won't if the saved shape equals the enum default; the aspect ratio and minimum
            // size must be set in either case.
            OnWindowShapeChanged(WindowShape);
        }

        [RelayCommand]
        private void SwitchWindowShape()
        {
            // Toggles between Circle and Tv; the change runs OnWindowShapeChanged and notifies the
            // host, which lays the window out again.
            WindowShape = WindowShape == VideoRecordingCameraWindowShape.Circle
                ? VideoRecordingCameraWindowShape.Tv
                : VideoRecordingCameraWindowShape.Circle;
        }

        /// <summary>
        /// The width is fixed at 130 and the height follows the aspect ratio: 130x130 for Circle
        /// and about 112.7 high for Tv.
        /// </summary>
        public static Size GetWindowMinSize(VideoRecordingCameraWindowShape shape) =>
            new(130, 130 / GetWindowAspectRatio(shape));

        public Rectangle GetVisibleSelectionRectangle() =>
            areaSelectionManager.GetVisibleAreaInScreenCoordinates();

        public Rect CalculateWindowRect(Rect selectionRect)
        {
            var relativeRect = settings.CameraWindowRelativeRect;
            var windowSize1 = selectionRect.Width * relativeRect.Width;
            var windowSize2 = selectionRect.Height * relativeRect.Height;

            // A circle shrinks to fit inside the saved box, while Tv grows to cover it. For a
            // 200x180 box, Circle: 200 compared with 180 gives 1, not -1, so the width becomes 180
            // (180x180). Tv: alt = 180*1.153466 ≈ 207.6, and 200 compared with that gives -1, not
            // 1, so the width becomes 207.6 (207.6x180).
            var shrinkDirection = WindowShape == VideoRecordingCameraWindowShape.Circle ? -1 : 1;
            var windowSizeAlt = windowSize2 * WindowAspectRatio;
            if (windowSize1.CompareTo(windowSizeAlt) == shrinkDirection)
            {
                windowSize2 = windowSize1 / WindowAspectRatio;
            }
            else
            {
                windowSize1 = windowSizeAlt;
            }

            // The size first grows to the minimum and then shrinks to the selection, each step
            // scaling the other side to keep the aspect ratio; the selection limit is applied
            // last, so it wins.
            if (windowSize1 < WindowMinWidth)
            {
                windowSize2 *= WindowMinWidth / windowSize1;
                windowSize1 = WindowMinWidth;
            }

            if (windowSize2 < WindowMinHeight)
            {
                windowSize1 *= WindowMinHeight / windowSize2;
                windowSize2 = WindowMinHeight;
            }

            if (windowSize1 > selectionRect.Width)
            {
                windowSize2 *= selectionRect.Width / windowSize1;
                windowSize1 = selectionRect.Width;
            }

            if (windowSize2 > selectionRect.Height)
            {
                windowSize1 *= selectionRect.Height / windowSize2;
                windowSize2 = selectionRect.Height;
            }

            double x;
            x = selectionRect.X + selectionRect.Width * relativeRect.X;
            // A saved X of 0.1 or less keeps the window at the box's left edge; a box reaching 0.9
            // or more right-aligns it; anything else centres it. Example: X 0.5 and width 0.2 on a
            // 1000-wide selection at 0 give a box from 500 to 700, so a 180-wide window starts at
            // 500 + 10 = 510.
            if (relativeRect.X > 0.1)
            {
                if (relativeRect.X + relativeRect.Width >= 0.9)
                {
                    x += selectionRect.Width * relativeRect.Width - windowSize1;
                }
                else
                {
                    x += (selectionRect.Width * relativeRect.Width - windowSize1) / 2;
                }
            }

            double y;
            y = selectionRect.Y + selectionRect.Height * relativeRect.Y;
            // The same rule applies vertically: top, bottom or centred within the saved box.
            if (relativeRect.Y > 0.1)
            {
                if (relativeRect.Y + relativeRect.Height >= 0.9)
                {
                    y += selectionRect.Height * relativeRect.Height - windowSize2;
                }
                else
                {
                    y += (selectionRect.Height * relativeRect.Height - windowSize2) / 2;
                }
            }

            // The final clamp keeps the rect inside the selection even after the anchoring
            // offsets.
            return new Rect(x, y, windowSize1, windowSize2).MoveInsideRect(selectionRect);
        }

        public void SaveWindowRelativeRectToSettings(Rectangle windowRectangle)
        {
            var areaRect = areaSelectionManager.GetAreaInScreenCoordinates();

            // A zero or negative area size would turn the fractions below into infinities or NaN.
            if (areaRect.Width <= 0 || areaRect.Height <= 0)
            {
                return;
            }

            // Example: area (100,100,1000,500) and window (600,300,200,100) give x 0.5, y 0.4,
            // width 0.2 and height 0.2.
            var x = (double)(windowRectangle.X - areaRect.X) / areaRect.Width;
            var y = (double)(windowRectangle.Y - areaRect.Y) / areaRect.Height;
            var width = (double)windowRectangle.Width / areaRect.Width;
            var height = (double)windowRectangle.Height / areaRect.Height;

            settings.CameraWindowRelativeRect = new(x, y, width, height);
            settingsManager.SaveSettings();
        }

        private static double GetWindowAspectRatio(VideoRecordingCameraWindowShape shape) =>
            shape == VideoRecordingCameraWindowShape.Circle
                ? 1
                : 1.153466;

        private void UpdateCameraCapturer()
        {
            // The observed size is zero before layout, so there is nothing yet to size the
            // capturer to.
            if (VideoAreaObservedWidth == 0 || VideoAreaObservedHeight == 0)
            {
                return;
            }

            // The video area's size is mapped to screen pixels, so the camera is asked for the
            // size actually displayed.
            var videoRect = visual
                .RectToScreen(new(0, 0, VideoAreaObservedWidth, VideoAreaObservedHeight))
                .ToRectangle();

            // Stays 0 for the first capturer, which matches the field's initial value.
            long newCameraCapturerInstanceId = 0;
            var reducedLogging = false;
            if (cameraCapturer != null)
            {
                // Keeps the current capturer when its media type still suits the new size and
                // frame rate.
                if (!cameraCapturer.ShouldCurrentVideoMediaTypeBeChanged(videoRect.Size, frameRate))
                {
                    return;
                }

                // The id bump and bitmap reset run on the dispatcher, where DrawCameraFrame checks
                // the id, so no old frame is drawn after this; the bitmap is cleared so it is
                // rebuilt at the new frame size.
                dispatcher.Invoke(() =>
                {
                    cameraCapturerInstanceId++;
                    newCameraCapturerInstanceId = cameraCapturerInstanceId;
                    DisposeCameraCapturerAsync();
                    WriteableBitmap = null;
                    State = VideoRecordingCameraWindowState.Loading;

                    reducedLogging = true;
                    logger.LogInformation("Changing video format on the camera");
                });
            }

            cameraCapturer = new(CameraDeviceId, videoRect.Size, frameRate, loggerFactory, reducedLogging);

            // Local copy so the worker keeps this capturer even if the field is replaced later.
            var newCameraCapturer = cameraCapturer;
            Task.Run(() => ProcessCameraFramesAsync(newCameraCapturer, newCameraCapturerInstanceId));
        }

        private async Task ProcessCameraFramesAsync(CameraCapturer cameraCapturer, long cameraCapturerInstanceId)
        {
            try
            {
                // Loops until the frame reader reports that no more frames will come.
                while (
                    await cameraCapturer.Frames
                        .WaitToReadAsync()
                        .ConfigureAwait(false))
                {
                    if (cameraCapturer.Frames.TryRead(out var imageAccessor))
                    {
                        // The accessor and image are disposed after DrawCameraFrame returns;
                        // because it uses Invoke, the pixel copy is already finished by then.
                        using (imageAccessor)
                        {
                            using (var image = imageAccessor.GetImage())
                            {
                                DrawCameraFrame(image, cameraCapturerInstanceId);
                            }
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (MediaFoundationException ex) when (ex.InnerException.HResult == unchecked((int)HRESULT.MF_E_VIDEO_RECORDING_DEVICE_INVALIDATED))
            {
                // A disconnect is only logged; State and ErrorMessage are left unchanged.
                logger.LogWarning("Camera disconnected");
            }
            catch (MediaFoundationException ex) when (ex.InnerException.HResult == unchecked((int)HRESULT.MF_E_HW_MFT_FAILED_START_STREAMING))
            {
                logger.LogWarning("Camera is used by another app");
                // These assignments run on the worker thread; the host moves the resulting
                // notifications onto the UI thread.
                State = VideoRecordingCameraWindowState.Error;
                ErrorMessage = Properties.Resources.Camera_UsedByAnotherApp;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error processing video frame from camera");
                State = VideoRecordingCameraWindowState.Error;
                ErrorMessage = Properties.Resources.Camera_GeneralError;
            }
        }

        private unsafe void DrawCameraFrame(RawImage image, long cameraCapturerInstanceId)
        {
            dispatcher.Invoke(() =>
            {
                // Drops frames from a capturer that has since been replaced.
                if (cameraCapturerInstanceId != this.cameraCapturerInstanceId)
                {
                    return;
                }

                // The first drawn frame switches to Streaming, which lets the host clear its error
                // message.
                State = VideoRecordingCameraWindowState.Streaming;

                // Pinned so the plane's address stays fixed while WritePixels copies from it.
                using var pinnedPlane = image.Data[0].Pin();

                // Created lazily at the frame's size, and again after UpdateCameraCapturer has
                // reset it.
                if (WriteableBitmap == null)
                {
                    WriteableBitmap = new WriteableBitmap(
                        image.Format.Width, image.Format.Height, 96, 96, PixelFormats.Bgr32, null);
                }

                WriteableBitmap.WritePixels(
                    new(0, 0, image.Format.Width, image.Format.Height),
                    (IntPtr)pinnedPlane.Pointer,
                    image.Data[0].Length,
                    image.Stride[0]);
            });
        }

        public virtual void Dispose()
        {
            DisposeCameraCapturerAsync();
        }

        /// <summary>
        /// Disposing waits for the camera to be released, so it runs off the calling thread.
        /// </summary>
        private void DisposeCameraCapturerAsync()
        {
            // Read into a local so the task disposes this capturer even if the field is replaced
            // right afterwards.
            var capturer = cameraCapturer;
            Task.Run(() => capturer?.Dispose());
        }

        partial void OnVideoAreaObservedWidthChanged(double value)
        {
            // Size changes reported by the view rebuild the capturer only while the host allows
            // updates.
            if (CanUpdateCameraCapturer)
            {
                UpdateCameraCapturer();
            }
        }

        partial void OnVideoAreaObservedHeightChanged(double value)
        {
            if (CanUpdateCameraCapturer)
            {
                UpdateCameraCapturer();
            }
        }

        partial void OnWindowShapeChanged(VideoRecordingCameraWindowShape value)
        {
            WindowAspectRatio = GetWindowAspectRatio(value);
            var size = GetWindowMinSize(value);
            WindowMinWidth = size.Width;
            WindowMinHeight = size.Height;

            if (CanUpdateCameraCapturer)
            {
                UpdateCameraCapturer();
            }

            // Saved only when the value differs, which also avoids a save from the constructor's
            // call.
            if (settings.CameraWindowShape != value)
            {
                settings.CameraWindowShape = value;
                settingsManager.SaveSettings();
            }
        }

        partial void OnCanUpdateCameraCapturerChanged(bool value)
        {
            // Turning updates back on applies any size change made while they were paused.
            if (CanUpdateCameraCapturer)
            {
                UpdateCameraCapturer();
            }
        }
    }
}
