/*
 * Shows a live camera preview in a resizable window and keeps the window's shape, aspect ratio and
 * placement in persisted settings. Changes to shape, observed video-area size or the
 * CanUpdateCameraCapturer flag all go through UpdateCameraCapturer, which creates a CameraCapturer
 * sized to the area's screen pixels. Frames are read from its channel on a thread-pool task and
 * drawn into a WriteableBitmap on the dispatcher thread. An instance counter shared by these paths
 * makes frames from a replaced capturer get dropped. CalculateWindowRect and
 * SaveWindowRelativeRectToSettings convert between an absolute window rectangle and one stored as
 * fractions of the selection.
 */
using AudioVideoCore;
using CameraCapture;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using VelreTix.Properties;
using System;
using System.Buffers;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime;
using System.Threading.Channels;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Windows.Win32.Foundation;

namespace VelreTix;

public partial class VideoRecordingCameraWindowVM : ObservableObject, IDisposable
{
    private const double WindowBorderSize = 15;

    private readonly ILogger logger;
    private readonly LoggerFactory? loggerFactory;
    private readonly SettingsManager settingsManager;
    private readonly Settings settings;
    private readonly Dispatcher dispatcher;
    private readonly Visual? visual;
    private readonly int frameRate;

    private CameraCapturer? cameraCapturer;
    /// <summary>
    /// Generation counter, read and written on the dispatcher thread; the first capturer is tagged
    /// 0, which matches this field's initial value.
    /// </summary>
    private long cameraCapturerInstanceId;

    [ObservableProperty]
    private bool canUpdateCameraCapturer;

    [ObservableProperty]
    private WriteableBitmap? writeableBitmap;

    [ObservableProperty]
    private VideoRecordingCameraWindowState state;

    [ObservableProperty]
    private string? errorMessage;

    [ObservableProperty]
    private Rectangle selectionRectangle;

    [ObservableProperty]
    private double windowAspectRatio;

    [ObservableProperty]
    private double windowMinWidth;

    [ObservableProperty]
    private double windowMinHeight;

    [ObservableProperty]
    private double windowObservedWidth;

    [ObservableProperty]
    private double windowObservedHeight;

    [ObservableProperty]
    private double videoAreaObservedWidth;

    [ObservableProperty]
    private double videoAreaObservedHeight;

    [ObservableProperty]
    private VideoRecordingCameraWindowShape windowShape;

    public VideoRecordingCameraWindowVM(
        SettingsManager settingsManager,
        Dispatcher dispatcher,
        Visual? visual,
        string cameraDeviceId,
        int frameRate,
        LoggerFactory? loggerFactory)
    {
        this.settingsManager = settingsManager;
        settings = settingsManager.Settings;
        this.dispatcher = dispatcher;
        this.visual = visual;
        CameraDeviceId = cameraDeviceId;
        this.frameRate = frameRate;
        this.loggerFactory = loggerFactory;
        logger = (ILogger?)loggerFactory?.CreateLogger<VideoRecordingCameraWindowVM>() ?? NullLogger.Instance;
        WindowShape = settings.CameraWindowShape;
        // Called explicitly because the generated setter raises the change hook only when the
        // value differs from the current one, so a saved shape equal to the enum default would
        // otherwise leave the ratio and minimum sizes at 0.
        OnWindowShapeChanged(WindowShape);
    }

    public string CameraDeviceId { get; }

    partial void OnCanUpdateCameraCapturerChanged(bool value)
    {
        // Only the change to true starts capture; turning the flag off does not stop a running
        // capturer.
        if (CanUpdateCameraCapturer)
        {
            UpdateCameraCapturer();
        }
    }

    partial void OnVideoAreaObservedWidthChanged(double value)
    {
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
        switch (value)
        {
            case VideoRecordingCameraWindowShape.Rectangle:
                WindowAspectRatio = 1.153466;
                WindowMinWidth = 130;
                // Rectangle example: 130 / 1.153466 gives a minimum height of about 112.7.
                WindowMinHeight = WindowMinWidth / WindowAspectRatio;
                break;
            case VideoRecordingCameraWindowShape.Circle:
                WindowAspectRatio = 1;
                WindowMinWidth = 130;
                WindowMinHeight = WindowMinWidth;
                break;
        }

        // Shape changes also resize the video area, so the capturer is asked whether its format
        // still fits.
        if (CanUpdateCameraCapturer)
        {
            UpdateCameraCapturer();
        }

        if (settings.CameraWindowShape != value)
        {
            settings.CameraWindowShape = value;
            settingsManager.SaveSettings();
        }
    }

    [RelayCommand]
    private void SwitchWindowShape() => WindowShape = WindowShape == VideoRecordingCameraWindowShape.Circle
        ? VideoRecordingCameraWindowShape.Rectangle
        : VideoRecordingCameraWindowShape.Circle;

    public Rect CalculateWindowRect(Rect selectionRect)
    {
        var relativeRect = settings.CameraWindowRelativeRect;
        var width = selectionRect.Width * relativeRect.Width;
        var height = selectionRect.Height * relativeRect.Height;
        // Picks the smaller fitting side for a circle and the larger for a rectangle. With a
        // 1000x800 selection and a relative size of 0.2x0.2 (200x160), a circle becomes 160x160,
        // while a rectangle compares 200 with 160*1.153466≈184.5 and becomes 200x173.4.
        var comparisonResult = WindowShape == VideoRecordingCameraWindowShape.Circle ? -1 : 1;

        var windowAspectHeight = height * WindowAspectRatio;
        if (width.CompareTo(windowAspectHeight) == comparisonResult)
        {
            height = width / WindowAspectRatio;
        }
        else
        {
            width = windowAspectHeight;
        }

        // Each clamp scales both sides, so the aspect ratio is kept. If later clamps both apply,
        // the max clamps win over the min clamps.
        if (width < WindowMinWidth)
        {
            height *= WindowMinWidth / width;
            width = WindowMinWidth;
        }

        if (height < WindowMinHeight)
        {
            width *= WindowMinHeight / height;
            height = WindowMinHeight;
        }

        if (width > selectionRect.Width)
        {
            height *= selectionRect.Width / width;
            width = selectionRect.Width;
        }

        if (height > selectionRect.Height)
        {
            width *= selectionRect.Height / height;
            height = selectionRect.Height;
        }

        var offsetX = selectionRect.X + (selectionRect.Width * relativeRect.X);
        // A saved left edge within 10% of the selection stays left-aligned. If the saved right
        // edge reaches 90% or more, the window is right-aligned within the saved area. Otherwise
        // it is centred in that area.
        if (relativeRect.X > 0.1)
        {
            if (relativeRect.X + relativeRect.Width >= 0.9)
            {
                offsetX += (selectionRect.Width * relativeRect.Width) - width;
            }
            else
            {
                offsetX += ((selectionRect.Width * relativeRect.Width) - width) / 2;
            }
        }

        var offsetY = selectionRect.Y + (selectionRect.Height * relativeRect.Y);
        if (relativeRect.Y > 0.1)
        {
            if (relativeRect.Y + relativeRect.Height >= 0.9)
            {
                offsetY += (selectionRect.Height * relativeRect.Height) - height;
            }
            else
            {
                offsetY += ((selectionRect.Height * relativeRect.Height) - height) / 2;
            }
        }

        return new Rect(offsetX, offsetY, width, height).MoveInsideRect(selectionRect);
    }

    public void SaveWindowRelativeRectToSettings(Rectangle windowRectangle)
    {
        // Inverse of CalculateWindowRect's input: a window at x=300 in a selection starting at 100
        // with width 1000 stores 0.2.
        var relativeX = (double)(windowRectangle.X - SelectionRectangle.X) / SelectionRectangle.Width;
        var relativeY = (double)(windowRectangle.Y - SelectionRectangle.Y) / SelectionRectangle.Height;
        var relativeW = (double)windowRectangle.Width / SelectionRectangle.Width;
        var relativeH = (double)windowRectangle.Height / SelectionRectangle.Height;
        settings.CameraWindowRelativeRect = new Rect(relativeX, relativeY, relativeW, relativeH);
        settingsManager.SaveSettings();
    }

    private void UpdateCameraCapturer()
    {
        // Skips the calls made before layout has measured the video area.
        if (VideoAreaObservedWidth == 0 || VideoAreaObservedHeight == 0)
        {
            return;
        }

        var videoAreaScreenRect =
            new Rect(0, 0, VideoAreaObservedWidth, VideoAreaObservedHeight).RectToScreen(visual);
        // Converted to screen pixels so the camera format is chosen for the real pixel size under
        // DPI scaling.
        var videoAreaSize = videoAreaScreenRect.ToRectangle().Size;
        long newCameraCapturerInstanceId = 0;
        var reducedLogging = false;
        if (cameraCapturer is not null)
        {
            if (!cameraCapturer.ShouldCurrentVideoMediaTypeBeChanged(videoAreaSize, frameRate))
            {
                return;
            }

            // Runs on the UI thread so the counter bump, the bitmap reset and the state change are
            // ordered with DrawCameraFrame's check. Clearing the bitmap lets the next frame create
            // one with the new format's size.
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

        // Reduced logging is requested only when replacing an existing capturer.
        var newCameraCapturer = new CameraCapturer(CameraDeviceId, videoAreaSize, frameRate, loggerFactory, reducedLogging);
        cameraCapturer = newCameraCapturer;
        // Fire-and-forget. The task ends when the channel completes or throws, and each exception
        // path is handled inside ProcessCameraFramesAsync.
        _ = Task.Run(() => ProcessCameraFramesAsync(newCameraCapturer, newCameraCapturerInstanceId));
    }

    private async Task ProcessCameraFramesAsync(CameraCapturer cameraCapturer, long cameraCapturerInstanceId)
    {
        try
        {
            while (await cameraCapturer.Frames.WaitToReadAsync().ConfigureAwait(false))
            {
                if (cameraCapturer.Frames.TryRead(out var image))
                {
                    // Both the frame and the image taken from it are disposed after drawing. This
                    // is correct because DrawCameraFrame blocks until the UI thread has copied the
                    // pixels.
                    using (image)
                    using (var imageActual = image.GetImage())
                    {
                        DrawCameraFrame(imageActual, cameraCapturerInstanceId);
                    }
                }
            }
        }
        catch (OperationCanceledException)
        {
        }
        catch (MediaFoundationException ex)
        when (ex.InnerException.HResult == (int)HRESULT.MF_E_VIDEO_RECORDING_DEVICE_INVALIDATED)
        {
            // A disconnect is only logged, and the window's state is left unchanged.
            logger.LogWarning("Camera disconnected");
        }
        catch (MediaFoundationException ex)
        when (ex.InnerException.HResult == (int)HRESULT.MF_E_HW_MFT_FAILED_START_STREAMING)
        {
            logger.LogWarning("Camera is used by another app");
            State = VideoRecordingCameraWindowState.Error;
            ErrorMessage = Resources.Camera_UsedByAnotherApp;
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Error processing video frame from camera");
            State = VideoRecordingCameraWindowState.Error;
            ErrorMessage = Resources.Camera_GeneralError;
        }
    }

    private unsafe void DrawCameraFrame(RawImage image, long cameraCapturerInstanceId)
    {
        dispatcher.Invoke(() =>
        {
            // Frames tagged with an older generation come from a capturer that has already been
            // replaced, so they are discarded.
            if (cameraCapturerInstanceId != this.cameraCapturerInstanceId)
            {
                return;
            }

            State = VideoRecordingCameraWindowState.Streaming;

            // Pins plane 0 so its address stays fixed while WritePixels copies it. Only this plane
            // and its stride are used, written as Bgr32.
            using var memoryHandle = image.Data[0].Pin();

            // Created once per capturer generation, at 96 DPI, from the first frame's dimensions.
            WriteableBitmap ??= new WriteableBitmap(
                image.Format.Width, image.Format.Height,
                96, 96,
                PixelFormats.Bgr32, null);
            WriteableBitmap.WritePixels(
                new Int32Rect(0, 0, image.Format.Width, image.Format.Height),
                (nint)memoryHandle.Pointer, image.Data[0].Length, image.Stride[0],
                0, 0);
        });
    }

    public virtual void Dispose()
    {
        DisposeCameraCapturerAsync();
    }
}

/// <summary>
/// Parameterless subclass with fixed arguments, no visual and no logger factory, so it can be
/// instantiated without any dependencies.
/// </summary>
public class VideoRecordingCameraWindowDesignVM()
    : VideoRecordingCameraWindowVM(
        settingsManager: new SettingsManager(new Settings(), new SettingsStorage(null!), null!),
        dispatcher: Application.Current.Dispatcher,
        visual: null,
        cameraDeviceId: "NoCamera",
        frameRate: 30,
        loggerFactory: null);
