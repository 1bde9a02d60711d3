/*
 * Keeps a floating camera preview window in step with the selected overlay window. Update creates,
 * resizes, positions, hides or tears down the window and its VideoRecordingCameraWindowVM, based
 * on the current overlay context, camera device, overlay state and visible area. Update runs when
 * called directly, when the effective camera device changes, when the preview window's DPI changes
 * and when the VM's window shape changes. Changes to the VM's state and error are copied into
 * selectCameraDevicesVM.CameraDeviceErrorMessage. The window and VM are created lazily and
 * destroyed together by DestroyCameraWindow, which also clears that message.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Common;
using Microsoft.Extensions.Logging;

namespace Dalvator
{
    public class VideoRecordingCameraWindowHost : BaseDisposable
    {
        private readonly SettingsManager settingsManager;
        private readonly Dispatcher dispatcher;
        private readonly SelectCameraDevicesVM selectCameraDevicesVM;
        private readonly OverlayWindowStateManager stateManager;
        private readonly AreaSelectionManager areaSelectionManager;
        private readonly OverlayWindowManager<OverlayWindowContext> overlayWindowManager;
        private readonly int frameRate;
        private readonly KeyEventHandler previewKeyDown;
        private readonly LoggerFactory loggerFactory;

        private VideoRecordingCameraWindow? cameraWindow;
        private VideoRecordingCameraWindowVM? cameraWindowVM;

        public VideoRecordingCameraWindowHost(
            SettingsManager settingsManager,
            Dispatcher dispatcher,
            SelectCameraDevicesVM selectCameraDevicesVM,
            OverlayWindowStateManager stateManager,
            AreaSelectionManager areaSelectionManager,
            OverlayWindowManager<OverlayWindowContext> overlayWindowManager,
            int frameRate,
            KeyEventHandler previewKeyDown,
            LoggerFactory loggerFactory)
        {
            this.settingsManager = settingsManager;
            this.dispatcher = dispatcher;
            this.selectCameraDevicesVM = selectCameraDevicesVM;
            this.stateManager = stateManager;
            this.areaSelectionManager = areaSelectionManager;
            this.overlayWindowManager = overlayWindowManager;
            this.frameRate = frameRate;
            this.previewKeyDown = previewKeyDown;
            this.loggerFactory = loggerFactory;

            // Subscribed for the host's whole lifetime; Dispose removes it again.
            selectCameraDevicesVM.PropertyChanged += SelectCameraDevicesVM_PropertyChanged;
        }

        [UIThread]
        public void Update()
        {
            var context = overlayWindowManager.GetSelectedContext();
            // Without a selected overlay context there is nothing to own the preview, so the
            // window and its capturer are torn down.
            if (context == null)
            {
                DestroyCameraWindow();
                return;
            }

            var overlayWindow = context.OverlayWindow;

            var cameraDeviceId = selectCameraDevicesVM.EffectiveCameraDeviceId;
            if (cameraDeviceId == null)
            {
                DestroyCameraWindow();
                return;
            }

            // A VM is bound to one device id, so switching cameras destroys both the window and
            // the VM here, and they are recreated further down.
            if (cameraWindowVM != null && cameraWindowVM.CameraDeviceId != cameraDeviceId)
            {
                DestroyCameraWindow();
            }

            // The preview is visible while an area is selected, while drawing, or during capture;
            // in other states it is hidden but not destroyed.
            var shouldShow = stateManager.State == OverlayWindowState.Selected || stateManager.State.IsDrawing() || stateManager.IsCapturing;

            var visibleArea = areaSelectionManager.GetVisibleArea();

            if (shouldShow)
            {
                var minSize = VideoRecordingCameraWindowVM.GetWindowMinSize(settingsManager.Settings.CameraWindowShape);
                // If the visible area cannot hold the shape's minimum size (130x130 for a circle),
                // the window is destroyed instead of shown.
                if (visibleArea.Width < minSize.Width || visibleArea.Height < minSize.Height)
                {
                    DestroyCameraWindow();
                    return;
                }
            }

            if (cameraWindow == null)
            {
                cameraWindow = new VideoRecordingCameraWindow();
                cameraWindow.PreviewKeyDown += previewKeyDown;
                cameraWindow.DpiChanged += CameraWindow_DpiChanged;
                cameraWindow.Owner = overlayWindow;
                cameraWindow.EnsureLayoutUpdated();
            }

            // Hiding keeps the window and any existing VM, so the VM and its capturer are not
            // disposed until the window is destroyed.
            if (!shouldShow)
            {
                cameraWindow.HideWindow();
                return;
            }

            // The VM is created only once the window must be shown, and it receives the window as
            // its Visual so it can map the video area to screen pixels.
            if (cameraWindowVM == null)
            {
                cameraWindowVM = new VideoRecordingCameraWindowVM(
                    settingsManager,
                    dispatcher,
                    cameraWindow,
                    areaSelectionManager,
                    cameraDeviceId,
                    frameRate,
                    loggerFactory);
                cameraWindowVM.PropertyChanged += CameraWindowVM_PropertyChanged;
                cameraWindow.DataContext = cameraWindowVM;
            }

            var selectionRectangle = areaSelectionManager.Area;
            var cameraWindowRect = cameraWindowVM.CalculateWindowRect(selectionRectangle);

            // Scales down uniformly to fit the visible area and keeps the aspect ratio. For
            // example, 300x200 in a 150x400 area gives kk = min(0.5, 2) = 0.5, so the result is
            // 150x100.
            if (cameraWindowRect.Width > visibleArea.Width || cameraWindowRect.Height > visibleArea.Height)
            {
                var kk = Math.Min(
                    visibleArea.Width / cameraWindowRect.Width,
                    visibleArea.Height / cameraWindowRect.Height);
                cameraWindowRect = new(
                    cameraWindowRect.X,
                    cameraWindowRect.Y,
                    cameraWindowRect.Width * kk,
                    cameraWindowRect.Height * kk);
            }

            // The rect is in overlay coordinates; after clamping, its location is converted to
            // screen coordinates with PointToScreen.
            cameraWindowRect = cameraWindowRect.MoveInsideRect(visibleArea);

            // Capturer updates are paused while width, height and position change, so intermediate
            // sizes don't each reconfigure the camera; setting the flag back to true triggers a
            // single update.
            cameraWindowVM.CanUpdateCameraCapturer = false;

            cameraWindow.Width = cameraWindowRect.Width;
            cameraWindow.Height = cameraWindowRect.Height;
            cameraWindow.SetPositionAcrossDpi(overlayWindow.PointToScreen(cameraWindowRect.Location));

            cameraWindowVM.CanUpdateCameraCapturer = true;

            cameraWindow.SetOwner(overlayWindow);
            cameraWindow.ShowWindow();
        }

        [UIThread]
        private void SelectCameraDevicesVM_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(selectCameraDevicesVM.EffectiveCameraDeviceId))
            {
                Update();
            }
        }

        private void CameraWindow_DpiChanged(object sender, DpiChangedEventArgs e)
        {
            // DpiChanged is a routed event; only the window's own event is handled, not ones
            // raised by child elements.
            if (e.OriginalSource != sender)
            {
                return;
            }

            // Queued at Background priority, so it runs after higher-priority dispatcher work such
            // as layout; the IsDisposed check covers the host being disposed before the queued
            // work runs.
            dispatcher.BeginInvoke(new Action(() =>
            {
                if (!IsDisposed)
                {
                    Update();
                }
            }), DispatcherPriority.Background);
        }

        [AnyThread]
        private void CameraWindowVM_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // VM notifications can be raised on the capture worker thread, so they are handled
            // synchronously on the UI thread.
            dispatcher.Invoke(() =>
            {
                // A shape change alters the minimum size and aspect ratio, so the window is laid
                // out again.
                if (e.PropertyName == nameof(VideoRecordingCameraWindowVM.WindowShape))
                {
                    Update();
                }

                if (e.PropertyName == nameof(VideoRecordingCameraWindowVM.State)
                    || e.PropertyName == nameof(VideoRecordingCameraWindowVM.ErrorMessage))
                {
                    UpdateCameraDeviceErrorMessage();
                }
            });
        }

        private void DestroyCameraWindow()
        {
            // The handler is detached before disposal so this host stops reacting to a discarded
            // VM.
            cameraWindow?.ForceClose();
            cameraWindow = null;
            if (cameraWindowVM != null)
            {
                cameraWindowVM.PropertyChanged -= CameraWindowVM_PropertyChanged;
                cameraWindowVM.Dispose();
                cameraWindowVM = null;
            }
            // An error from a destroyed preview no longer applies, so it is cleared.
            selectCameraDevicesVM.CameraDeviceErrorMessage = null;
        }

        private void UpdateCameraDeviceErrorMessage()
        {
            if (cameraWindowVM == null)
            {
                return;
            }

            // Error publishes the VM's message and Streaming clears it; any other state, such as
            // Loading, leaves the current message as it is.
            if (cameraWindowVM.State == VideoRecordingCameraWindowState.Error)
            {
                selectCameraDevicesVM.CameraDeviceErrorMessage = cameraWindowVM.ErrorMessage;
            }
            else if (cameraWindowVM.State == VideoRecordingCameraWindowState.Streaming)
            {
                selectCameraDevicesVM.CameraDeviceErrorMessage = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                selectCameraDevicesVM.PropertyChanged -= SelectCameraDevicesVM_PropertyChanged;
                DestroyCameraWindow();
            }
        }
    }
}
