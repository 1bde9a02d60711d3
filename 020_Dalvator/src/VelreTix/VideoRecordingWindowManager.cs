/*
 * Runs the WPF windows for picking a screen area to record and for controlling the recording.
 * SelectVideoRecordingArea opens a maximized overlay on each monitor and prepares a control panel
 * and a camera window, then returns a pending task. Event handlers complete that task later: with
 * null on cancel, or with the monitor name and a monitor-relative area when recording starts.
 * State changes from OverlayWindowStateManager and from the control panel's view model drive
 * placement of the panel and camera window around the selection. Public methods other than
 * UpdateRecordingProgress first re-enter on the dispatcher thread, and Hide closes every window.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common;
using Microsoft.Extensions.Logging;
using VelreTix.UserInterface.ViewModels;

namespace VelreTix
{
    public class VideoRecordingWindowManager : BaseDisposable
    {
        /// <summary>
        /// Gap between the selection frame and the control panel, in the same units as the
        /// overlay's coordinates.
        /// </summary>
        private const int ControlWindowIndent = 5;
        /// <summary>
        /// Width of the drag handle on the left of the control window. Placement is computed for
        /// the panel without the handle, then the window origin is moved left by this amount so the
        /// handle sits beside the computed spot.
        /// </summary>
        private const int ControlWindowDragAreaWidth = 20;

        private readonly SettingsManager settingsManager;
        private readonly System.Windows.Threading.Dispatcher dispatcher;
        private readonly SelectAudioDevicesVM selectAudioDevicesVM;
        private readonly SelectCameraDevicesVM selectCameraDevicesVM;
        private readonly MediatR.IMediator mediator;
        private readonly LoggerFactory loggerFactory;

        /// <summary>
        /// Holds one entry per monitor while selecting. When recording starts it is cut down to the
        /// selected monitor's overlay only.
        /// </summary>
        private readonly Dictionary<OverlayWindowVM, OverlayWindow> overlayWindowsVMs = new();
        private OverlayWindowStateManager? stateManager;
        private AreaSelectionManager? areaSelectionManager;
        private OverlayWindowManager? overlayWindowManager;
        private VideoRecordingControlWindow? controlWindow;
        private VideoRecordingControlWindowVM? controlWindowVM;
        /// <summary>
        /// Records which side of the selection the start panel was placed on. It becomes Manual
        /// once the user drags the panel, and later decides where the stop panel goes.
        /// </summary>
        private ControlWindowPosition controlWindowPosition;
        private VideoRecordingCameraWindow? cameraWindow;
        private VideoRecordingCameraWindowVM? cameraWindowVM;
        private int frameRate;
        private VideoRecordingLowDiskSpaceWindow? lowDiskSpaceWindow;
        private string? diskName;
        /// <summary>
        /// The control window's bounds at the moment recording starts. They anchor the stop panel's
        /// position.
        /// </summary>
        private Rect startPanelRect;
        /// <summary>
        /// Filled in from separate width and height notifications during recording. It is reset to
        /// zero when recording starts, so the panel is repositioned only after both new dimensions
        /// arrive.
        /// </summary>
        private Size stopPanelSize;
        /// <summary>
        /// One completion source per selection session. TrySetResult is used throughout, so only
        /// the first outcome counts.
        /// </summary>
        private TaskCompletionSource<VideoRecordingAreaSelection?>? tcs;

        public VideoRecordingWindowManager(
            SettingsManager settingsManager,
            System.Windows.Threading.Dispatcher dispatcher,
            SelectAudioDevicesVM selectAudioDevicesVM,
            SelectCameraDevicesVM selectCameraDevicesVM,
            MediatR.IMediator mediator,
            LoggerFactory loggerFactory)
        {
            this.settingsManager = settingsManager;
            this.dispatcher = dispatcher;
            this.selectAudioDevicesVM = selectAudioDevicesVM;
            this.selectCameraDevicesVM = selectCameraDevicesVM;
            this.mediator = mediator;
            this.loggerFactory = loggerFactory;

            // Kept for the manager's lifetime, so the camera window follows camera device changes
            // even between sessions.
            selectCameraDevicesVM.PropertyChanged += SelectCameraDevicesVM_PropertyChanged;
        }

        public Task<VideoRecordingAreaSelection?> SelectVideoRecordingArea(string diskName, int frameRate, NotificationService notificationService, IIPCProxy videoModule)
        {
            // Called off the UI thread, the method re-invokes itself on the dispatcher; Unwrap
            // turns the nested task into the selection task itself.
            if (!dispatcher.CheckAccess())
            {
                return dispatcher.InvokeAsync(() => SelectVideoRecordingArea(diskName, frameRate, notificationService, videoModule)).Task.Unwrap();
            }

            this.diskName = diskName;
            this.frameRate = frameRate;

            // Each session gets a fresh state manager and area selection manager; the overlay view
            // models share both.
            stateManager = new OverlayWindowStateManager();
            stateManager.StateChanged += StateManager_StateChanged;

            areaSelectionManager = new AreaSelectionManager();
            try
            {
                OverlayWindow? primaryMonitorWindow = null;
                foreach (var monitor in VirtualScreen.GetMonitors())
                {
                    // Each overlay starts at 1x1, is shown, moved to its monitor's origin, then
                    // maximized, so it fills the monitor it was placed on.
                    var overlayWindow = new OverlayWindow(true) { Width = 1.0, Height = 1.0 };

                    overlayWindow.PreviewKeyDown += Window_PreviewKeyDown;

                    var overlayWindowVM = new OverlayWindowVM(stateManager, areaSelectionManager, overlayWindow, monitor.GetScaleFactor());
                    overlayWindow.DataContext = overlayWindowVM;

                    overlayWindowsVMs.Add(overlayWindowVM, overlayWindow);
                    if (monitor.IsPrimary())
                    {
                        primaryMonitorWindow = overlayWindow;
                    }

                    overlayWindow.Show();
                    overlayWindow.SetPosition(monitor.GetRectangle().Location);
                    overlayWindow.WindowState = WindowState.Maximized;
                }

                // Built only after every overlay exists, so it sees the full set of windows.
                overlayWindowManager = new OverlayWindowManager(overlayWindowsVMs.Values, areaSelectionManager);

                controlWindow = new VideoRecordingControlWindow();
                controlWindow.PreviewKeyDown += Window_PreviewKeyDown;
                // The cancel-confirmation callback shows a modal dialog owned by the control
                // window; a dialog closed without a result counts as false.
                controlWindowVM = new VideoRecordingControlWindowVM(settingsManager.Settings, selectAudioDevicesVM, selectCameraDevicesVM, mediator, () => new VideoRecordingCancelConfirmationWindow() { Owner = controlWindow }.ShowDialog().GetValueOrDefault());
                controlWindow.DataContext = controlWindowVM;
                controlWindowVM.PropertyChanged += ControlWindowVM_PropertyChanged;
                controlWindow.DragMoveFinished += ControlWindow_DragMoveFinished;
                // Shown far off-screen and hidden at once, so the window gets a real
                // ActualWidth/ActualHeight for placement in the Selected state without appearing
                // on screen.
                controlWindow.Left = 1000000;
                controlWindow.Show();
                controlWindow.Hide();

                // Runs against the new overlay manager before any area is selected, which clears
                // any camera window left from before.
                UpdateCameraWindow();

                CreateSelectionHintObjects();

                // Activates the primary monitor's overlay so it receives keyboard input such as
                // Ctrl+A.
                primaryMonitorWindow?.Activate();

                // The task stays pending until StateManager_StateChanged or
                // ControlWindowVM_PropertyChanged completes it.
                tcs = new TaskCompletionSource<VideoRecordingAreaSelection?>();
                return tcs.Task;
            }
            catch
            {
                // Any window already opened is closed before the exception reaches the caller; no
                // task is returned in that case.
                Hide();
                throw;
            }
        }

        public void ShowLowDiskSpaceWindow()
        {
            if (!dispatcher.CheckAccess())
            {
                dispatcher.Invoke(ShowLowDiskSpaceWindow);
                return;
            }

            // Created on first use and reused until Hide closes it. Its view model gets the disk
            // name from the latest SelectVideoRecordingArea call.
            if (lowDiskSpaceWindow is null)
            {
                lowDiskSpaceWindow = new VideoRecordingLowDiskSpaceWindow()
                {
                    Owner = controlWindow,
                    DataContext = new VideoRecordingLowDiskSpaceWindowVM(diskName)
                };
            }

            lowDiskSpaceWindow.Show();
        }

        public void Hide()
        {
            if (!dispatcher.CheckAccess())
            {
                dispatcher.Invoke(Hide);
                return;
            }

            // Clears every window reference and the overlay manager so the next session starts
            // empty. The state and area selection managers stay as they are until the next session
            // replaces them.
            lowDiskSpaceWindow?.Close();
            lowDiskSpaceWindow = null;

            foreach (var overlayWindow in overlayWindowsVMs.Values)
            {
                overlayWindow.ForceClose();
            }

            overlayWindowsVMs.Clear();

            controlWindow?.ForceClose();
            controlWindow = null;

            cameraWindow?.ForceClose();
            cameraWindow = null;
            cameraWindowVM?.Dispose();
            cameraWindowVM = null;

            overlayWindowManager = null;
        }

        public void UpdateRecordingProgress(string[] args)
        {
            // Expects args[0] as elapsed time and args[1] as the estimate, both TimeSpan strings
            // such as "00:01:05". Short or unparsable input is ignored.
            if (args is not null && args.Length > 1 && TimeSpan.TryParse(args[0], out var elapsed) && TimeSpan.TryParse(args[1], out var estimation))
            {
                controlWindowVM?.UpdateDuration(elapsed, estimation);
            }
        }

        public void SetPauseState(bool paused)
        {
            if (!dispatcher.CheckAccess())
            {
                dispatcher.Invoke(() => { SetPauseState(paused); });
                return;
            }

            controlWindowVM?.SetPauseState(paused);
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Keys typed while a combo box drop-down is open are left to the combo box.
            if (e.Source is ComboBox { IsDropDownOpen: true })
            {
                return;
            }

            if (overlayWindowManager is null)
            {
                return;
            }

            var selectedWindowVM = overlayWindowManager.GetSelectedWindowVM();

            // Ctrl+A selects the whole screen of the selected overlay, or of the overlay that
            // raised the event if none is selected. This works only while the state is still
            // Initialization.
            if (e.Key == Key.A && e.KeyboardDevice.Modifiers == ModifierKeys.Control)
            {
                selectedWindowVM ??= (sender as OverlayWindow)?.DataContext as OverlayWindowVM;
                if (selectedWindowVM is not null && stateManager!.State == OverlayWindowState.Initialization)
                {
                    selectedWindowVM.SelectAllScreenCommand.ExecuteIfCan();
                }
                return;
            }
        }

        private void StateManager_StateChanged(object? sender, EventArgs e)
        {
            switch (stateManager!.State)
            {
                // While the frame is being drawn, moved or resized, the panel is hidden and the
                // camera window is recomputed for the changing area.
                case OverlayWindowState.Selecting:
                case OverlayWindowState.MovingFrame:
                case OverlayWindowState.ResizingFrame:
                    controlWindow!.Hide();
                    UpdateCameraWindow();
                    break;
                case OverlayWindowState.Selected:
                    var overlayWindow = overlayWindowManager?.GetSelectedWindow();
                    if (overlayWindow is not null)
                    {
                        // The position is computed in the overlay's local coordinates from the
                        // selection area, then converted to screen coordinates.
                        var p = CalculateStartPanelLocation(new Size(controlWindow!.ActualWidth, controlWindow.ActualHeight), new Rect(0, 0, overlayWindow.ActualWidth, overlayWindow.ActualHeight), areaSelectionManager!.Area, out controlWindowPosition);
                        p = overlayWindow.PointToScreen(p);

                        // The window is first moved to the overlay's screen origin and then to the
                        // target, so the final position is applied while it is already on that
                        // monitor.
                        var p2 = overlayWindow.PointToScreen(new Point(0.0, 0.0));
                        controlWindow!.SetPosition(p2);
                        controlWindow.SetPosition(p);

                        // With this setting the control panel goes straight to Recording;
                        // ControlWindowVM_PropertyChanged handles that state when the view model
                        // reports it.
                        if (controlWindowVM!.Settings.StartRecordingVideoImmediatelyAfterSelection)
                        {
                            controlWindowVM.State = VideoRecordingControlWindowState.Recording;
                        }

                        UpdateCameraWindow();
                        controlWindow?.Show();
                        controlWindow?.Focus();
                    }
                    break;
                // The area is cleared and the panel hidden; UpdateCameraWindow then hides the
                // camera window because the state is no longer Selected or Recording.
                case OverlayWindowState.Canceling:
                    areaSelectionManager!.Clear();
                    controlWindow!.Hide();
                    UpdateCameraWindow();
                    break;
                // Ends the session: all windows close and the selection task resolves to null.
                case OverlayWindowState.Canceled:
                    Hide();
                    tcs!.TrySetResult(null);
                    break;
            }
        }

        private void ControlWindowVM_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(VideoRecordingControlWindowVM.State))
            {
                switch (controlWindowVM!.State)
                {
                    case VideoRecordingControlWindowState.Canceled:
                        Hide();
                        tcs!.TrySetResult(null);
                        break;
                    case VideoRecordingControlWindowState.Recording:
                        // Captures the start panel's screen bounds before it changes size.
                        // Resetting stopPanelSize means the stop panel is placed only after both
                        // new dimensions are reported.
                        startPanelRect = new Rect(controlWindow!.Left, controlWindow.Top, controlWindow.ActualWidth, controlWindow.ActualHeight);
                        stopPanelSize = new Size();

                        var selectedWindowVM = overlayWindowManager!.GetSelectedWindowVM();
                        // With no selected overlay nothing can be recorded, so the error is logged
                        // and the session ends with null.
                        if (selectedWindowVM is null)
                        {
                            AppLogger.Logger.Error(new InvalidOperationException("Cannot find the recording frame window."));
                            Hide();
                            tcs!.TrySetResult(null);
                            break;
                        }
                        var selectedWindow = overlayWindowsVMs[selectedWindowVM];

                        // ToList copies the entries so the dictionary can be changed inside the
                        // loop. Afterwards only the selected overlay is left, which the
                        // width/height branch reads with FirstOrDefault.
                        foreach (var kvp in overlayWindowsVMs.ToList())
                        {
                            if (kvp.Key != selectedWindowVM)
                            {
                                kvp.Value.ForceClose();
                                overlayWindowsVMs.Remove(kvp.Key);
                            }
                        }
                        // The remaining overlay is made transparent for mouse events for the rest
                        // of the recording.
                        selectedWindow.MakeTransparentForMouseEvents();
                        stateManager!.SetState(OverlayWindowState.Recording, selectedWindowVM);
                        var monitor = selectedWindow.GetMonitor();
                        var monitorName = monitor.MonitorName;
                        var monitorRect = monitor.GetRectangle();
                        // The screen area becomes relative to its monitor. A selection at screen
                        // (2120, 50) on a monitor whose rectangle starts at (1920, 0) becomes
                        // (200, 50).
                        var area = selectedWindowVM.GetSelectedAreaInScreenCoordinates();
                        area.Offset(-monitorRect.X, -monitorRect.Y);

                        // When settings hide the control panel during recording, the window is
                        // closed and dropped right here.
                        if (!controlWindowVM.Settings.ShowVideoControlPanel)
                        {
                            controlWindow?.ForceClose();
                            controlWindow = null;
                        }

                        tcs!.TrySetResult(new VideoRecordingAreaSelection(monitorName, area));
                        break;
                }
            }
            else if (e.PropertyName == nameof(VideoRecordingControlWindowVM.WindowObservedWidth) || e.PropertyName == nameof(VideoRecordingControlWindowVM.WindowObservedHeight))
            {
                // Size changes are handled only while recording, when the panel turns into the
                // stop panel and must be re-anchored.
                if (controlWindowVM!.State == VideoRecordingControlWindowState.Recording)
                {
                    if (e.PropertyName == nameof(VideoRecordingControlWindowVM.WindowObservedWidth))
                    {
                        stopPanelSize.Width = controlWindow!.ActualWidth;
                    }
                    else
                    {
                        stopPanelSize.Height = controlWindow!.ActualHeight;
                    }

                    if (stopPanelSize.Width > 0.0 && stopPanelSize.Height > 0.0)
                    {
                        var recordingWindow = overlayWindowsVMs.Values.FirstOrDefault();
                        var recordingWindowVM = overlayWindowsVMs.Keys.FirstOrDefault();
                        if (recordingWindow is not null && recordingWindowVM is not null)
                        {
                            var p = CalculateStopPanelLocation(stopPanelSize, new Rect(0, 0, recordingWindow.ActualWidth, recordingWindow.ActualHeight), areaSelectionManager!.Area, startPanelRect, controlWindowPosition);
                            // In Manual mode the computed point is already in screen terms based
                            // on startPanelRect. Subtracting the window's Left/Top makes it local
                            // to the control window before converting back; otherwise the point is
                            // local to the recording overlay.
                            if (controlWindowPosition == ControlWindowPosition.Manual)
                            {
                                p.Offset(-controlWindow!.Left, -controlWindow.Top);
                                p = controlWindow!.PointToScreen(p);
                            }
                            else
                            {
                                p = recordingWindow.PointToScreen(p);
                            }

                            controlWindow!.SetPosition(p);
                        }
                    }
                }
            }
        }

        private void ControlWindow_DragMoveFinished(object? sender, DragMoveFinishedEventArgs e)
        {
            // After a real drag, the stop panel is centred on where the user left the start panel
            // instead of being recomputed around the selection. Every drag end, moved or not,
            // pulls the window fully onto one screen.
            if (e.IsMoved)
            {
                controlWindowPosition = ControlWindowPosition.Manual;
            }

            MakeControlWindowFullyVisibleOnOneScreen();
        }

        private static Point CalculateStartPanelLocation(Size startPanelSize, Rect screenRect, Rect recordingRect, out ControlWindowPosition controlWindowPosition)
        {
            // Works on the panel without its drag handle. For a 300-wide window, a 280-wide rect
            // is placed and kept on screen, then its X is reduced by 20 so the handle sits to its
            // left.
            startPanelSize.Width -= ControlWindowDragAreaWidth;
            var rect = CalculateStartPanelRect(startPanelSize, screenRect, recordingRect, out controlWindowPosition).MoveInsideRect(screenRect);
            rect.X -= ControlWindowDragAreaWidth;
            return rect.Location;
        }

        /// <summary>
        /// Tries below, above, right and left of the selection in that order, and the first spot
        /// that fits inside screenRect wins. Example: selection (100,100,400,300), panel 280x40,
        /// screen 1920x1080 gives Y=405, bottom 445 fits, X=100+(400-280)/2=160, BottomOutside.
        /// </summary>
        private static Rect CalculateStartPanelRect(Size startPanelSize, Rect screenRect, Rect recordingRect, out ControlWindowPosition controlWindowPosition)
        {
            var r = new Rect(0, 0, startPanelSize.Width, startPanelSize.Height);

            r.Y = recordingRect.Bottom + ControlWindowIndent;    // try under the rect
            if (r.Bottom <= screenRect.Bottom)
            {
                r.X = recordingRect.Left + (recordingRect.Width - r.Width) / 2;
                controlWindowPosition = ControlWindowPosition.BottomOutside;
                return r;
            }

            // Above the selection: the panel's bottom sits ControlWindowIndent above the
            // selection's top, centred horizontally.
            r.Y = recordingRect.Top - ControlWindowIndent - r.Height;    // try above the rect
            if (r.Top >= screenRect.Top)
            {
                r.X = recordingRect.Left + (recordingRect.Width - r.Width) / 2;
                controlWindowPosition = ControlWindowPosition.TopOutside;
                return r;
            }

            r.X = recordingRect.Right + ControlWindowIndent; ;     // try right of the rect
            if (r.Right <= screenRect.Right)
            {
                r.Y = recordingRect.Top + (recordingRect.Height - r.Height) / 2;
                controlWindowPosition = ControlWindowPosition.RightOutside;
                return r;
            }

            r.X = recordingRect.Left - ControlWindowIndent - r.Width;    // try left of the rect
            if (r.Left >= screenRect.Left)
            {
                r.Y = recordingRect.Top + (recordingRect.Height - r.Height) / 2;
                controlWindowPosition = ControlWindowPosition.LeftOutside;
                return r;
            }

            // Nothing fits outside, so it falls back to the spot under the selection. The caller's
            // MoveInsideRect then pulls it back onto the screen, where it overlaps the selection.
            r.Y = recordingRect.Bottom + ControlWindowIndent;    // try inside under the rect
            r.X = recordingRect.Left + (recordingRect.Width - r.Width) / 2;
            controlWindowPosition = ControlWindowPosition.BottomInside;
            return r;
        }

        private static Point CalculateStopPanelLocation(Size stopPanelSize, Rect screenRect, Rect recordingRect, Rect startPanelRect, ControlWindowPosition controlWindowPosition)
        {
            // A manually placed panel is not clamped to the screen, so the user's chosen spot is
            // kept.
            stopPanelSize.Width -= ControlWindowDragAreaWidth;
            var rect = CalculateStopPanelRect(stopPanelSize, recordingRect, startPanelRect, controlWindowPosition);
            if (controlWindowPosition != ControlWindowPosition.Manual)
            {
                rect = rect.MoveInsideRect(screenRect);
            }
            rect.X -= ControlWindowDragAreaWidth;
            return rect.Location;
        }

        /// <summary>
        /// For each outside side, the same side is recomputed with the stop panel's size, and
        /// BottomInside is treated like BottomOutside. For Manual, the stop panel is centred on the
        /// start panel's rect: a start width of 300 and a stop width of 120 shift X by 90.
        /// </summary>
        private static Rect CalculateStopPanelRect(Size stopPanelSize, Rect recordingRect, Rect startPanelRect, ControlWindowPosition controlWindowPosition)
        {
            var r = new Rect(startPanelRect.Location, stopPanelSize);

            switch (controlWindowPosition)
            {
                case ControlWindowPosition.LeftOutside:
                    r.X = recordingRect.Left - ControlWindowIndent - r.Width;
                    r.Y = recordingRect.Top + (recordingRect.Height - r.Height) / 2;
                    break;
                case ControlWindowPosition.TopOutside:
                    r.X = recordingRect.Left + (recordingRect.Width - r.Width) / 2;
                    r.Y = recordingRect.Top - ControlWindowIndent - r.Height;
                    break;
                case ControlWindowPosition.RightOutside:
                    r.X = recordingRect.Right + ControlWindowIndent;
                    r.Y = recordingRect.Top + (recordingRect.Height - r.Height) / 2;
                    break;
                case ControlWindowPosition.BottomOutside:
                case ControlWindowPosition.BottomInside:
                    r.X = recordingRect.Left + (recordingRect.Width - r.Width) / 2;
                    r.Y = recordingRect.Bottom + ControlWindowIndent;
                    break;
                default:
                    r.Offset((startPanelRect.Width - r.Width) / 2, (startPanelRect.Height - r.Height) / 2);
                    break;
            }

            return r;
        }

        /// <summary>
        /// Measures the window without its drag handle, in screen coordinates, and clamps it to the
        /// monitor's full rectangle. If the panel is on a different monitor than the recording, it
        /// clamps to that monitor's working area instead, then shifts left by the handle width
        /// converted to screen units.
        /// </summary>
        private void MakeControlWindowFullyVisibleOnOneScreen()
        {
            var r = new Rect(0, 0, controlWindow!.ActualWidth, controlWindow.ActualHeight);
            r.X += ControlWindowDragAreaWidth;
            r.Width -= ControlWindowDragAreaWidth;
            r = controlWindow.RectToScreen(r);
            var monitor = controlWindow.GetMonitor();
            var workingArea = monitor.GetRectangle();

            var selectedWindowVM = overlayWindowManager!.GetSelectedWindowVM();
            if (selectedWindowVM is not null)
            {
                var overlayWindow = overlayWindowsVMs[selectedWindowVM];
                var recordingMonitor = overlayWindow.GetMonitor();
                if (monitor.MonitorName != recordingMonitor.MonitorName)
                {
                    workingArea = monitor.GetWorkingArea();
                }
            }

            r = r.MoveInsideRect(workingArea.ToRect());
            r.X -= controlWindow.ValueToScreen(ControlWindowDragAreaWidth);

            controlWindow.SetPosition(r.Location);
        }

        private void SelectCameraDevicesVM_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Camera device changes may be reported off the UI thread, so handling is moved to the
            // dispatcher.
            if (!dispatcher.CheckAccess())
            {
                dispatcher.Invoke(() => { SelectCameraDevicesVM_PropertyChanged(sender, e); });
                return;
            }

            if (e.PropertyName == nameof(SelectCameraDevicesVM.SelectedCameraDevice))
            {
                UpdateCameraWindow();
            }
        }

        private void CameraWindowVM_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(VideoRecordingCameraWindowVM.WindowShape))
            {
                UpdateCameraWindow();
            }
        }

        /// <summary>
        /// The camera window is closed and disposed when nothing is selected, when "NoCamera" is
        /// chosen, when the device changed, or when the selection is smaller than the camera
        /// window's minimum. It is shown only in the Selected or Recording state, and is left
        /// untouched while the device is still unset.
        /// </summary>
        private void UpdateCameraWindow()
        {
            var overlayWindow = overlayWindowManager?.GetSelectedWindow();
            var overlayWindowVM = overlayWindowManager?.GetSelectedWindowVM();
            if (overlayWindow is null || overlayWindowVM is null)
            {
                cameraWindow?.ForceClose();
                cameraWindow = null;
                cameraWindowVM?.Dispose();
                cameraWindowVM = null;
                return;
            }

            var cameraDeviceId = selectCameraDevicesVM.SelectedCameraDevice;
            switch (cameraDeviceId)
            {
                case null:
                    // Not initialized yet, wait for initialization
                    return;
                case "NoCamera":
                    cameraWindow?.ForceClose();
                    cameraWindow = null;
                    cameraWindowVM?.Dispose();
                    cameraWindowVM = null;
                    return;
                default:
                    {
                        if (cameraWindowVM is not null && cameraWindowVM.CameraDeviceId != cameraDeviceId)
                        {
                            cameraWindow?.ForceClose();
                            cameraWindow = null;
                            cameraWindowVM?.Dispose();
                            cameraWindowVM = null;
                        }

                        if (cameraWindow is null)
                        {
                            // The window is created once at zero size and shown then hidden, so it
                            // exists before it is first sized and placed.
                            cameraWindow = new VideoRecordingCameraWindow();
                            // Activating the camera window hands activation to the control window.
                            cameraWindow.WindowActivated += (_, _) => controlWindow?.Activate();
                            cameraWindow.Width = 0.0;
                            cameraWindow.Height = 0.0;
                            cameraWindow.Show();
                            cameraWindow.Hide();
                        }

                        if (!stateManager!.State.In(OverlayWindowState.Selected, OverlayWindowState.Recording))
                        {
                            if (cameraWindow.IsVisible)
                            {
                                cameraWindow.Hide();
                            }
                            return;
                        }

                        // The view model is created only after the state check, so it exists only
                        // while an area is selected or recording.
                        if (cameraWindowVM is null)
                        {
                            cameraWindowVM = new VideoRecordingCameraWindowVM(settingsManager, dispatcher, cameraWindow, cameraDeviceId, frameRate, loggerFactory);
                            cameraWindowVM.PropertyChanged += CameraWindowVM_PropertyChanged;
                            cameraWindow.DataContext = cameraWindowVM;
                        }

                        var rect = areaSelectionManager!.Area;
                        // A selection smaller than the camera window's minimum size removes the
                        // camera window entirely; the next call rebuilds it.
                        if (rect.Width < cameraWindowVM.WindowMinWidth || rect.Height < cameraWindowVM.WindowMinHeight)
                        {
                            cameraWindow?.ForceClose();
                            cameraWindow = null;
                            cameraWindowVM?.Dispose();
                            cameraWindowVM = null;
                            return;
                        }

                        cameraWindowVM.SelectionRectangle = overlayWindowVM.GetSelectedAreaInScreenCoordinates();

                        var r = cameraWindowVM.CalculateWindowRect(rect);
                        // Camera capturer updates are turned off while the window is resized and
                        // moved, and turned back on once it reaches its final rect.
                        cameraWindowVM.CanUpdateCameraCapturer = false;
                        cameraWindow.Width = r.Width;
                        cameraWindow.Height = r.Height;
                        if (!cameraWindow.IsVisible)
                        {
                            // A hidden window is first moved to the overlay's origin, so it is on
                            // the right monitor before its final position is set.
                            cameraWindow.SetPosition(overlayWindow.PointToScreen(new Point(0.0, 0.0)));
                        }

                        cameraWindow.SetPosition(overlayWindow.PointToScreen(r.Location));

                        cameraWindowVM.CanUpdateCameraCapturer = true;
                        if (!cameraWindow.IsVisible)
                        {
                            cameraWindow.Show();
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Each overlay gets a "Icon.Video" selection hint placed at the current mouse position
        /// relative to that overlay.
        /// </summary>
        private void CreateSelectionHintObjects()
        {
            foreach (var overlayWindow in overlayWindowManager!.Windows)
            {
                var vm = overlayWindow.DataContext as OverlayWindowVM;
                var hint = new SelectionHintObjectVM(vm, "Icon.Video");
                Point point = Mouse.GetPosition(overlayWindow);
                hint.UpdateFloatingObjectPosition(point);
                vm!.FloatingObject = hint;
            }
        }

        /// <summary>
        /// Only the camera view model is disposed here; windows are closed by Hide.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                cameraWindowVM?.Dispose();
                cameraWindowVM = null;
            }
        }
    }
}
