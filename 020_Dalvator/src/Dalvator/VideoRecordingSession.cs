/*
 * Runs one screen-recording area selection: it covers every monitor with overlay windows, lets the
 * user pick a region, and shows a control panel, a drawing panel, camera windows and warning
 * windows around that region. Overlay state changes and control-panel state changes drive the
 * flow; `StateManager_StateChanged` and `ControlWindowVM_PropertyChanged` show, hide and
 * reposition the panels. `SelectionTask` completes once, either with the chosen monitor and bounds
 * when recording starts or with null on cancel. After recording starts, the session keeps only the
 * selected overlay and continues to serve drawing, level meters and warnings until it is disposed.
 * UI members must run on the dispatcher thread; `ReportAudioLevel` and display-change
 * notifications may arrive on any thread.
 */
using AudioDevices;
using CameraCapture;
using Common;
using MediatR;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Dalvator;

internal class VideoRecordingSession : BaseDisposable
{
    private readonly SettingsManager settingsManager;
    private readonly Dispatcher dispatcher;
    private readonly SelectAudioDevicesVM selectAudioDevicesVM;
    private readonly IMediator mediator;
    private readonly VideoRecordingMutedMicrophoneWarningManager mutedMicrophoneWarningManager;
    private readonly LoggerFactory loggerFactory;
    /// <summary>
    /// Disk name shown in the low-disk-space warning.
    /// </summary>
    private readonly string diskName;
    /// <summary>
    /// Completed through `TrySetResult`, so only the first outcome counts: cancel gives null, and
    /// starting the recording gives the selected area.
    /// </summary>
    private readonly TaskCompletionSource<VideoRecordingAreaSelection> tcs;
    /// <summary>
    /// Created in the constructor and set to null in `Dispose`, so it is null only when
    /// construction failed or after disposal.
    /// </summary>
    private OverlayWindowStateManager? stateManager;
    private AreaSelectionManager? areaSelectionManager;
    private OverlayWindowManager<OverlayWindowContext>? overlayWindowManager;
    private VideoRecordingControlWindow? controlWindow;
    private VideoRecordingControlWindowVM? controlWindowVM;
    private VideoRecordingPanelPlacer? panelPlacer;
    private AudioLevelMeter? inputAudioLevelMeter;
    private AudioLevelMeter? outputAudioLevelMeter;
    private VideoRecordingCameraWindowHost? cameraWindowHost;
    private VideoRecordingLowDiskSpaceWindow? lowDiskSpaceWindow;
    private VideoRecordingCancelConfirmationWindow? cancelConfirmationWindow;
    private VideoRecordingDrawingWindow? drawingWindow;
    private VideoRecordingDrawingWindowVM? drawingWindowVM;
    private VideoRecordingDrawingSession? drawingSession;

    public Task<VideoRecordingAreaSelection?> SelectionTask => tcs.Task;

    /// <summary>
    /// True while the user drags either panel. Placement and Enter-to-start are skipped during a
    /// drag so they do not fight the mouse.
    /// </summary>
    private bool IsPanelDragMoving => (controlWindow?.IsDragMoving ?? false) || drawingWindow!.IsDragMoving;

    [UIThread]
    public VideoRecordingSession(
        SettingsManager settingsManager,
        Dispatcher dispatcher,
        SelectAudioDevicesVM selectAudioDevicesVM,
        SelectCameraDevicesVM selectCameraDevicesVM,
        IMediator mediator,
        VideoRecordingMutedMicrophoneWarningManager mutedMicrophoneWarningManager,
        LoggerFactory loggerFactory,
        string diskName,
        int frameRate)
    {
        this.settingsManager = settingsManager;
        this.dispatcher = dispatcher;
        this.selectAudioDevicesVM = selectAudioDevicesVM;
        this.mediator = mediator;
        this.mutedMicrophoneWarningManager = mutedMicrophoneWarningManager;
        this.loggerFactory = loggerFactory;
        this.diskName = diskName;
        // The result type is nullable so that cancellation can complete the task with null.
        tcs = new TaskCompletionSource<VideoRecordingAreaSelection?>();
        // Removed first thing in `Dispose`, because a static event would otherwise keep this
        // session reachable.
        SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
        // The active monitor is read before any overlay is shown. The initial panels are parented
        // to that monitor's overlay, and it is activated at the end.
        var activeMonitor = VirtualScreen.GetActiveMonitor();
        stateManager = new OverlayWindowStateManager();
        stateManager.StateChanged += StateManager_StateChanged;
        areaSelectionManager = new AreaSelectionManager();
        try
        {
            // `CreateOverlayContext` is the factory that builds one overlay window and view model
            // per monitor, all sharing `stateManager` and `areaSelectionManager`.
            overlayWindowManager = new OverlayWindowManager<OverlayWindowContext>(areaSelectionManager, CreateOverlayContext);
            overlayWindowManager.ShowAll();
            var activeOverlayWindow = overlayWindowManager.GetContextForMonitor(activeMonitor.MonitorName).OverlayWindow;
            panelPlacer = new VideoRecordingPanelPlacer();
            // Both meters must exist before `CreateControlWindow`, which passes them to the
            // control view model with the null-forgiving operator.
            inputAudioLevelMeter = new AudioLevelMeter(dispatcher);
            outputAudioLevelMeter = new AudioLevelMeter(dispatcher);
            CreateControlWindow(activeOverlayWindow, selectCameraDevicesVM);
            // The drawing window needs `stateManager`, which is created above.
            CreateDrawingWindow(activeOverlayWindow);
            // The camera host gets `Window_PreviewKeyDown` so its windows take part in the same
            // keyboard handling as the overlays and panels.
            cameraWindowHost = new VideoRecordingCameraWindowHost(
                settingsManager,
                dispatcher,
                selectCameraDevicesVM,
                stateManager,
                areaSelectionManager,
                overlayWindowManager,
                frameRate,
                Window_PreviewKeyDown,
                loggerFactory);
            cameraWindowHost.Update();
            overlayWindowManager.CreateSelectionHints(vm => new SelectionHintObjectVM(vm, "Icon.Video"));
            activeOverlayWindow.Activate();
        }
        catch
        {
            // Any step can fail partway through. `Dispose` null-checks each field it releases, so
            // it can undo whatever was built before the exception is rethrown.
            Dispose();
            throw;
        }
    }

    [UIThread]
    public void ShowLowDiskSpaceWindow()
    {
        // `EnsureLayoutUpdated` runs before placement so that `ActualWidth`/`ActualHeight` hold
        // the measured size that `PlaceMessageWindows` uses.
        var vm = new VideoRecordingLowDiskSpaceWindowVM(diskName);
        vm.CloseRequested += LowDiskSpaceWindowVM_CloseRequested;
        lowDiskSpaceWindow = new VideoRecordingLowDiskSpaceWindow { DataContext = vm };
        lowDiskSpaceWindow.DpiChanged += MessageWindow_DpiChanged;
        // The owner is the selected overlay, or null when no area is selected yet. In that case
        // `PlaceMessageWindows` returns early and the window is shown unplaced.
        lowDiskSpaceWindow.Owner = overlayWindowManager!.GetSelectedContext()?.OverlayWindow;
        lowDiskSpaceWindow.EnsureLayoutUpdated();
        PlaceMessageWindows();
        lowDiskSpaceWindow.ShowWindow();
    }

    [UIThread]
    public void UpdateDuration(TimeSpan duration, TimeSpan maxDuration)
    {
        controlWindowVM?.UpdateDuration(duration, maxDuration);
    }

    [AnyThread]
    public void ReportAudioLevel(AudioDataFlow dataFlow, float level)
    {
        // Any flow other than `Capture` goes to the output meter. The meter is loaded into a local
        // before the null check because `Dispose` may set the field to null from the UI thread.
        var levelMeter = dataFlow == AudioDataFlow.Capture ? inputAudioLevelMeter : outputAudioLevelMeter;
        if (levelMeter == null)
            return;
        levelMeter.Report(level);
    }

    [UIThread]
    public void SetPauseState(bool paused)
    {
        controlWindowVM?.SetPauseState(paused);
    }

    [UIThread]
    public void ToggleDrawingMode()
    {
        // Toggling is ignored while the cancel dialog is open, when no area is selected, or while
        // a panel is dragged.
        if (IsDisposed || cancelConfirmationWindow != null || overlayWindowManager!.GetSelectedContext() == null || IsPanelDragMoving)
            return;

        // Drawing may only be toggled from the plain selected state or one of the drawing states,
        // not during selecting, moving or resizing.
        if (stateManager!.State != OverlayWindowState.Selected && !stateManager.State.IsDrawing())
            return;

        if (drawingSession == null)
            OpenDrawingMode();
        else
            CloseDrawingMode();
    }

    [UIThread]
    public void PlaceMessageWindows()
    {
        var mutedMicrophoneWindow = mutedMicrophoneWarningManager.Window;
        // Nothing to place when neither warning window is open.
        if (lowDiskSpaceWindow == null && mutedMicrophoneWindow == null)
            return;

        var selectedContext = overlayWindowManager!.GetSelectedContext();
        if (selectedContext == null)
            return;
        var overlayWindow = selectedContext.OverlayWindow;

        // Sets the message window's owner to the selected overlay and moves it to the computed
        // location. The location is converted from overlay coordinates to screen coordinates.
        // `windowRect` is taken as non-null whenever its window exists.
        void PlaceWindow(Window? window, Rect? windowRect)
        {
            if (window == null)
                return;
            window.SetOwner(overlayWindow);
            window.SetPositionAcrossDpi(overlayWindow.PointToScreen(windowRect!.Value.Location));
        }

        // All rectangles are in the overlay's own coordinates. `avoidRect` is the visible
        // selection, or the whole overlay when nothing is selected, so the placer keeps messages
        // off the recorded area.
        var contentRect = new Rect(0, 0, overlayWindow.ActualWidth, overlayWindow.ActualHeight);
        var avoidRect = areaSelectionManager!.HasVisibleArea ? areaSelectionManager.GetVisibleArea() : contentRect;
        // The control panel's screen rectangle is converted into overlay coordinates so the placer
        // can also keep messages clear of the panel.
        var controlWindowRect = controlWindow == null ? (Rect?)null : overlayWindow.RectFromScreen(controlWindow.GetPanelScreenRect());
        // A null size tells the placer that the window is not open. It then leaves room only for
        // the other window.
        var lowDiskSpaceWindowSize = lowDiskSpaceWindow == null ? (Size?)null : new Size(lowDiskSpaceWindow.ActualWidth, lowDiskSpaceWindow.ActualHeight);
        var mutedMicrophoneWindowSize = mutedMicrophoneWindow == null ? (Size?)null : new Size(mutedMicrophoneWindow.ActualWidth, mutedMicrophoneWindow.ActualHeight);
        panelPlacer!.CalculateMessageWindowRects(
            lowDiskSpaceWindowSize,
            mutedMicrophoneWindowSize,
            avoidRect,
            contentRect,
            controlWindowRect,
            out var lowDiskSpaceWindowRect,
            out var mutedMicrophoneWindowRect);
        PlaceWindow(lowDiskSpaceWindow, lowDiskSpaceWindowRect);
        PlaceWindow(mutedMicrophoneWindow, mutedMicrophoneWindowRect);
    }

    [UIThread]
    public void OnMutedMicrophoneWarningWindowShown()
    {
        // The DPI handler is attached here, when the warning window appears, so it is re-placed
        // after moving to a monitor with a different scale.
        mutedMicrophoneWarningManager.Window!.DpiChanged += MessageWindow_DpiChanged;
        PlaceMessageWindows();
    }

    private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // An open combo box drop-down keeps its own keys, such as Escape and Enter, for closing or
        // choosing.
        if (e.Source is ComboBox { IsDropDownOpen: true })
            return;

        if (overlayWindowManager == null)
            return;

        var overlayWindowVM = overlayWindowManager.GetSelectedContext()?.OverlayWindowVM;

        if (drawingSession != null)
        {
            // With a drawing session, a plain Escape first drops the current tool and stops there.
            // Escape then cancels the selection only when no tool is chosen.
            if (e.Key == Key.Escape && e.KeyboardDevice.Modifiers == ModifierKeys.None && drawingWindowVM!.DrawingWindowVM.SelectedTool != DrawingTool.None)
            {
                drawingSession.DeselectTool();
                e.Handled = true;
                return;
            }

            // Keys typed into a text box, such as a text drawing tool, are left to the text box.
            if (e.OriginalSource is TextBox)
                return;

            // `ProcessKey` returns true when the drawing session consumed the key, so no shortcut
            // below also acts on it.
            if (drawingSession.ProcessKey(e.Key, e.KeyboardDevice.Modifiers))
                return;
        }

        switch (e.Key)
        {
        case Key.Escape:
            if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                // Escape cancels the selection only before capture starts. During recording it is
                // marked handled but does nothing.
                if (!stateManager!.IsCapturing)
                    stateManager.SetState(OverlayWindowState.Canceled);

                e.Handled = true;
                return;
            }
            break;
        case Key.A:
            if (e.KeyboardDevice.Modifiers == ModifierKeys.Control)
            {
                // Without a selected context, Ctrl+A falls back to the view model of the overlay
                // that received the key, so select-all works before any area exists.
                overlayWindowVM ??= (sender as OverlayWindow)?.DataContext as OverlayWindowVM;
                if (overlayWindowVM != null && stateManager!.State == OverlayWindowState.Selected && !stateManager.IsCapturing)
                    overlayWindowVM.SelectAllScreenCommand.ExecuteIfCan();
                return;
            }
            break;
        }

        if (overlayWindowVM == null)
            return;

        if (e.Key == Key.Return && e.KeyboardDevice.Modifiers == ModifierKeys.None)
        {
            // Enter starts recording only from `Selected` or `DrawingToolSelected`. It is still
            // marked handled during a drag so the key does not fall through.
            if (stateManager!.State.In(OverlayWindowState.Selected, OverlayWindowState.DrawingToolSelected))
            {
                if (!IsPanelDragMoving)
                    controlWindowVM!.StartCommand.ExecuteIfCan();
                e.Handled = true;
            }
            return;
        }

        overlayWindowVM.ProcessKey(e.Key, e.KeyboardDevice.Modifiers);
    }

    private void StateManager_StateChanged(object? sender, OverlayWindowStateChangedEventArgs e)
    {
        // Once capture has started, overlay state changes no longer move or show the panels.
        if (stateManager!.IsCapturing)
            return;

        switch (e.New)
        {
        case OverlayWindowState.Selecting:
        case OverlayWindowState.MovingFrame:
        case OverlayWindowState.ResizingFrame:
            // Panels are hidden while the frame is drawn, moved or resized, so they do not cover
            // the area being adjusted.
            controlWindow!.HideWindow();
            drawingWindow!.HideWindow();
            cameraWindowHost!.Update();
            break;
        case OverlayWindowState.Selected:
            if (overlayWindowManager?.GetSelectedContext() != null)
            {
                // Only when arriving from an adjusting state: dragged positions are dropped,
                // panels are placed fresh around the new frame, drawing is reopened if the panel
                // was left expanded, and recording may start at once if the setting asks for it.
                if (e.Old.In(OverlayWindowState.Selecting, OverlayWindowState.MovingFrame, OverlayWindowState.ResizingFrame, OverlayWindowState.AdjustingFrame))
                {
                    controlWindow?.ForgetDraggedPosition();
                    drawingWindow!.ForgetDraggedPosition();
                    PlacePanels();
                    if (drawingWindowVM!.Expanded && drawingSession == null)
                        OpenDrawingMode();
                    if (controlWindowVM!.Settings.StartRecordingVideoImmediatelyAfterSelection)
                        controlWindowVM.State = VideoRecordingControlWindowState.Recording;
                }
                cameraWindowHost!.Update();
                controlWindow?.ShowWindow();
                UpdateDrawingWindowVisibility();
                // Setting the state re-enters this handler with `DrawingToolSelected`, which
                // matches no case. A still-selected tool thus returns the overlay to drawing after
                // a frame adjustment.
                if (drawingSession != null && drawingWindowVM!.DrawingWindowVM.SelectedTool != DrawingTool.None)
                    stateManager.SetState(OverlayWindowState.DrawingToolSelected);
            }
            break;
        case OverlayWindowState.Canceling:
            // The selection is cleared and the panels hidden while cancelling. `Canceled` then
            // disposes the session and completes the task with null.
            areaSelectionManager!.Clear();
            controlWindow!.HideWindow();
            drawingWindow!.HideWindow();
            cameraWindowHost!.Update();
            break;
        case OverlayWindowState.Canceled:
            // Disposal runs before the task completes, so code awaiting `SelectionTask` sees the
            // windows already closed.
            Dispose();
            tcs.TrySetResult(null);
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
                Dispose();
                tcs.TrySetResult(null);
                break;
            case VideoRecordingControlWindowState.Recording:
                // Starting the recording reparents both panels to the chosen overlay and closes
                // the other overlays. It then makes the overlay click-through and switches the
                // state manager to capture before reporting the area.
                var selectedContext = overlayWindowManager!.GetSelectedContext();
                if (selectedContext == null)
                    throw new InvalidOperationException("Cannot find the recording frame window.");
                var overlayWindow = selectedContext.OverlayWindow;
                controlWindow!.SetOwner(overlayWindow);
                drawingWindow!.SetOwner(overlayWindow);
                overlayWindowManager.CloseAllExceptSelected();
                overlayWindow.MakeTransparentForMouseEvents();
                // After `StartCapture`, `IsCapturing` is true. `StateManager_StateChanged` then
                // ignores further states and Escape stops cancelling.
                stateManager!.StartCapture();
                string monitorName = overlayWindow.GetMonitor().MonitorName;
                // Bounds are in screen coordinates relative to the monitor named in `monitorName`,
                // and both go into the result.
                var bounds = areaSelectionManager!.GetAreaInRelativeScreenCoordinates();

                // When the settings hide the control panel during recording, it is closed here.
                // From now on `controlWindow` is null, and every later use is null-conditional.
                if (!controlWindowVM.Settings.ShowVideoControlPanel)
                {
                    controlWindow?.ForceClose();
                    controlWindow = null;
                }

                // While drawing, the overlay's capture exclusion is turned off with `false`.
                // `OpenDrawingMode` and `CloseDrawingMode` switch the same flag during capture.
                if (drawingSession != null)
                    overlayWindow.SetCaptureExclusion(false);

                UpdateDrawingWindowVisibility();
                mutedMicrophoneWarningManager.NotifyRecordingStarted();
                tcs.TrySetResult(new VideoRecordingAreaSelection(monitorName, bounds));
                break;
            }
        }
    }

    private void PanelWindow_DragMoveFinished(object sender, EventArgs e)
    {
        var panelWindow = (DraggablePanelWindow)sender;
        // After a manual drag, the control panel is anchored at its horizontal centre (factor 0.5)
        // instead of the factor chosen by the placer.
        if (panelWindow == controlWindow)
            controlWindow.HorizontalAnchorFactor = 0.5;
        string monitorName = panelWindow.GetMonitor().MonitorName;
        // The panel is re-owned by the overlay on the monitor it was dropped on. After recording
        // starts, only the selected overlay remains, so other monitors find none and keep their
        // owner.
        var overlayWindow = overlayWindowManager!.Contexts.FirstOrDefault(x => x.Monitor.MonitorName == monitorName)?.OverlayWindow;
        if (overlayWindow != null)
            panelWindow.SetOwner(overlayWindow);
    }

    private void DrawingWindow_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        drawingSession?.ProcessMouseWheel(e);
    }

    [UIThread]
    private void DrawingWindow_Collapsed(object sender, RoutedEventArgs e)
    {
        // Collapsing matters only during capture. There the drawing panel may have to hide when no
        // session is open and the control panel is hidden.
        if (stateManager!.IsCapturing)
            UpdateDrawingWindowVisibility();
    }

    [UIThread]
    private void PanelWindow_DpiChanged(object sender, DpiChangedEventArgs e)
    {
        // DPI events bubbling up from child elements, and those raised mid-drag, are ignored.
        // Otherwise the panel would jump under the cursor.
        if (e.OriginalSource != sender || ((DraggablePanelWindow)sender).IsDragMoving)
            return;

        // Placement is queued at background priority so it runs after layout at the new DPI has
        // settled.
        dispatcher.BeginInvoke(PlacePanels, DispatcherPriority.Background);
    }

    [UIThread]
    private void LowDiskSpaceWindowVM_CloseRequested(object sender, EventArgs e)
    {
        lowDiskSpaceWindow!.ForceClose();
        lowDiskSpaceWindow = null;
        // The remaining muted-microphone warning is re-placed now that it has the space to itself.
        PlaceMessageWindows();
    }

    [UIThread]
    private void MessageWindow_DpiChanged(object sender, DpiChangedEventArgs e)
    {
        if (e.OriginalSource != sender)
            return;

        dispatcher.BeginInvoke(PlaceMessageWindows, DispatcherPriority.Background);
    }

    [AnyThread]
    private void SystemEvents_DisplaySettingsChanged(object? sender, EventArgs e)
    {
        // The system raises this event off the UI thread, so the work is marshalled to the
        // dispatcher. The queued call may run after disposal, so it rechecks `IsDisposed` first.
        dispatcher.BeginInvoke(() =>
        {
            if (IsDisposed)
                return;
            cameraWindowHost!.Update();
            PlacePanels();
            PlaceMessageWindows();
        }, DispatcherPriority.Background);
    }

    [UIThread]
    private void PlacePanels()
    {
        if (IsDisposed)
            return;

        var selectedContext = overlayWindowManager!.GetSelectedContext();
        if (selectedContext == null)
            return;
        var overlayWindow = selectedContext.OverlayWindow;

        // Panels are placed only in the selected, drawing or capturing states. During frame
        // adjustment they stay hidden.
        if (stateManager!.State != OverlayWindowState.Selected && !stateManager.State.IsDrawing() && !stateManager.IsCapturing)
            return;

        bool shouldPlaceControlWindow = controlWindow != null && !controlWindow.IsDragMoving;
        bool shouldPlaceDrawingWindow = drawingWindow != null && !drawingWindow.IsDragMoving;
        var contentRect = new Rect(0, 0, overlayWindow.ActualWidth, overlayWindow.ActualHeight);
        var avoidRect = areaSelectionManager!.HasVisibleArea ? areaSelectionManager.GetVisibleArea() : contentRect;
        // A null size asks the placer not to compute a rectangle. That happens for a panel that is
        // being dragged or has a remembered dragged position, and also for the control panel when
        // no area is visible.
        var controlRectSize = shouldPlaceControlWindow && !controlWindow!.HasDraggedPosition && areaSelectionManager.HasVisibleArea ? (Size?)controlWindow!.PanelRect.Size : null;
        var drawingRectSize = shouldPlaceDrawingWindow && !drawingWindow!.HasDraggedPosition ? (Size?)drawingWindow!.PanelRect.Size : null;
        // The panels' size limits, measured in `CreateControlWindow` and `CreateDrawingWindow`,
        // serve as margins and maximum sizes. A closed control window contributes a default size.
        var controlMargin = controlWindow?.MaxContentSize ?? default;
        var infoMargin = drawingWindow?.MinContentSize ?? default;
        var drawingMaxSize = drawingWindow?.MaxContentSize ?? default;
        panelPlacer!.CalculatePanelRects(
            controlMargin,
            controlRectSize,
            infoMargin,
            drawingMaxSize,
            drawingRectSize,
            avoidRect,
            contentRect,
            out var controlRect,
            out var controlWindowHorizontalAnchorFactor,
            out var infoRect);

        if (shouldPlaceControlWindow)
        {
            if (controlWindow!.HasDraggedPosition)
            {
                // A position the user dragged to is restored as-is and ignores the computed
                // rectangles.
                controlWindow.RestoreDraggedPosition();
            }
            else
            {
                controlWindow.SetOwner(overlayWindow);
                if (controlRect != null)
                {
                    controlWindow.HorizontalAnchorFactor = controlWindowHorizontalAnchorFactor!.Value;
                    controlWindow.PlacePanel(overlayWindow.PointToScreen(controlWindow.GetPanelReferencePoint(controlRect.Value)), selectedContext.Monitor);
                }
                else
                {
                    // With no computed rectangle, the control panel stays where it is and is only
                    // pushed back inside the monitor.
                    controlWindow.MovePanelInsideBounds(selectedContext.Monitor);
                }
            }
        }

        if (shouldPlaceDrawingWindow)
        {
            if (drawingWindow!.HasDraggedPosition)
            {
                drawingWindow.RestoreDraggedPosition();
            }
            else
            {
                drawingWindow.SetOwner(overlayWindow);
                // The drawing panel uses `infoRect`, which the placer fills whenever a drawing
                // size was passed.
                drawingWindow.PlacePanel(overlayWindow.PointToScreen(drawingWindow.GetPanelReferencePoint(infoRect!.Value)), selectedContext.Monitor);
            }
        }
    }

    private Rect GetPlacementBounds(MonitorInfo monitor)
    {
        var selectedContext = overlayWindowManager!.GetSelectedContext();
        // On the selected monitor the overlay covers the whole screen, so panels may use the full
        // monitor rectangle. On other monitors they stay in the working area. The result is then
        // shrunk by 4 times the scale factor on every side; at scale 1.5 a 1920×1080 area becomes
        // 1908×1068.
        var area = (selectedContext != null && monitor.MonitorName == selectedContext.Monitor.MonitorName) ? monitor.GetRectangle() : monitor.GetWorkingArea();
        var rect = area.ToRect();
        double margin = 4 * monitor.GetScaleFactor();
        rect.Inflate(-margin, -margin);
        return rect;
    }

    [UIThread]
    private void CreateControlWindow(OverlayWindow activeOverlayWindow, SelectCameraDevicesVM selectCameraDevicesVM)
    {
        // `ConfirmRecordingCancellation` is handed over as a callback, so the control view model
        // asks this session before cancelling a recording.
        controlWindowVM = new VideoRecordingControlWindowVM(
            settingsManager.Settings,
            selectAudioDevicesVM,
            selectCameraDevicesVM,
            inputAudioLevelMeter!,
            outputAudioLevelMeter!,
            mediator,
            ConfirmRecordingCancellation,
            loggerFactory.CreateLogger<VideoRecordingControlWindowVM>());
        controlWindow = new VideoRecordingControlWindow { DataContext = controlWindowVM };
        controlWindow.PreviewKeyDown += Window_PreviewKeyDown;
        controlWindow.DragMoveFinished += PanelWindow_DragMoveFinished;
        controlWindow.DpiChanged += PanelWindow_DpiChanged;
        controlWindow.PlacementBoundsProvider = GetPlacementBounds;
        controlWindow.Owner = activeOverlayWindow;
        // Layout and size limits are measured now, before first display, because `PlacePanels`
        // reads `PanelRect` and `MaxContentSize`.
        controlWindow.EnsureLayoutUpdated();
        controlWindow.MeasureSizeLimits();
        // Subscribed last, so state changes are handled only once the window is fully wired.
        controlWindowVM.PropertyChanged += ControlWindowVM_PropertyChanged;
    }

    [UIThread]
    private void CreateDrawingWindow(OverlayWindow activeOverlayWindow)
    {
        // Blur is left out of the tools offered while recording video.
        var availableTools = DrawingWindowVM.AllTools.Where(x => x != DrawingTool.Blur).ToArray();
        var undoManager = new UndoManager(loggerFactory.CreateLogger<UndoManager>());
        var drawingWindowVM = new VideoRecordingDrawingWindowVM(settingsManager, mediator, new DrawingWindowVM(stateManager!, undoManager, availableTools));
        this.drawingWindowVM = drawingWindowVM;
        drawingWindow = new VideoRecordingDrawingWindow { DataContext = drawingWindowVM };
        drawingWindow.PreviewKeyDown += Window_PreviewKeyDown;
        drawingWindow.PreviewMouseWheel += DrawingWindow_PreviewMouseWheel;
        drawingWindow.DragMoveFinished += PanelWindow_DragMoveFinished;
        drawingWindow.DpiChanged += PanelWindow_DpiChanged;
        drawingWindow.AddHandler(CollapsibleDecorator.CollapsedEvent, new RoutedEventHandler(DrawingWindow_Collapsed));
        // A vertical anchor factor of 1 anchors the drawing panel by its bottom edge.
        drawingWindow.VerticalAnchorFactor = 1;
        drawingWindow.PlacementBoundsProvider = GetPlacementBounds;
        drawingWindow.Owner = activeOverlayWindow;
        drawingWindow.EnsureLayoutUpdated();
        drawingWindow.MeasureSizeLimits();
    }

    [UIThread]
    private void UpdateDrawingWindowVisibility()
    {
        // Before capture the drawing panel is always shown. During capture it stays visible only
        // while drawing is open or while the control panel setting is on; otherwise it hides.
        bool shouldShow = !stateManager!.IsCapturing || drawingSession != null || settingsManager.Settings.ShowVideoControlPanel;
        if (shouldShow)
            drawingWindow!.ShowWindow();
        else
            drawingWindow!.HideWindow();
    }

    [UIThread]
    private void OpenDrawingMode()
    {
        // During capture the overlay's exclusion is turned off before the drawing session is
        // created.
        if (stateManager!.IsCapturing)
            overlayWindowManager!.GetSelectedContext()!.OverlayWindow.SetCaptureExclusion(false);
        drawingSession = new VideoRecordingDrawingSession(
            settingsManager,
            stateManager,
            areaSelectionManager!,
            overlayWindowManager!,
            drawingWindowVM!.DrawingWindowVM);
        // Marking the panel expanded keeps it in line with the session.
        // `StateManager_StateChanged` later reopens drawing from this flag after a frame
        // adjustment.
        drawingWindowVM.Expanded = true;
        UpdateDrawingWindowVisibility();
        drawingWindow!.Activate();
    }

    [UIThread]
    private void CloseDrawingMode()
    {
        if (this.drawingSession == null)
            return;

        // The field is cleared before disposal, so any callback raised during `Dispose` already
        // sees drawing as closed.
        var drawingSession = this.drawingSession;
        this.drawingSession = null;
        drawingSession.Dispose();
        if (stateManager!.IsCapturing)
            overlayWindowManager!.GetSelectedContext()!.OverlayWindow.SetCaptureExclusion(true);
        drawingWindowVM!.Expanded = false;
    }

    [UIThread]
    private bool? ConfirmRecordingCancellation()
    {
        // Returns null when the session is already gone. A value of false means the user declined,
        // and true means they confirmed cancellation.
        if (IsDisposed)
            return null;
        var selectedContext = overlayWindowManager!.GetSelectedContext()!;

        var window = new VideoRecordingCancelConfirmationWindow();
        window.Owner = selectedContext.OverlayWindow;
        // While this field is set, `ToggleDrawingMode` is ignored and `Dispose` can close the
        // dialog.
        cancelConfirmationWindow = window;
        bool? result;
        try
        {
            // The dialog is centred on the visible selection, or on the whole selected monitor
            // when nothing is visible. The rectangle is supplied lazily through the callback.
            result = window.ShowDialogCentered(() =>
            {
                if (!areaSelectionManager!.HasVisibleArea)
                {
                    return selectedContext.Monitor.GetRectangle().ToRect();
                }
                else
                {
                    return areaSelectionManager.GetVisibleAreaInScreenCoordinates().ToRect();
                }
            });
            // The session may be disposed while the modal dialog runs, for example by a display
            // change. The answer is then dropped and null is returned.
            if (IsDisposed)
                return null;
        }
        finally
        {
            cancelConfirmationWindow = null;
        }
        // A dialog closed without a result counts as false.
        return result.GetValueOrDefault();
    }

    private OverlayWindowContext CreateOverlayContext(MonitorInfo monitor)
    {
        // Every overlay routes its keys through `Window_PreviewKeyDown`, so shortcuts work on
        // whichever monitor has focus.
        var overlayWindow = new OverlayWindow(true);
        overlayWindow.PreviewKeyDown += Window_PreviewKeyDown;
        var overlayWindowVM = new OverlayWindowVM(stateManager, areaSelectionManager, overlayWindow, monitor.GetScaleFactor(), default);
        return new OverlayWindowContext(monitor, overlayWindow, overlayWindowVM);
    }

    /// <summary>
    /// Releases everything in roughly reverse order of creation. Each step null-checks its field,
    /// so a session whose constructor failed partway can also be disposed. Setting fields to null
    /// makes late calls such as `ReportAudioLevel` return without effect.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;

            cancelConfirmationWindow?.Close();
            cancelConfirmationWindow = null;

            var drawingSession = this.drawingSession;
            this.drawingSession = null;
            // The drawing session is detached from the field before disposal, as in
            // `CloseDrawingMode`.
            drawingSession?.Dispose();

            drawingWindow?.RemoveHandler(CollapsibleDecorator.CollapsedEvent, new RoutedEventHandler(DrawingWindow_Collapsed));
            if (drawingWindowVM != null)
            {
                drawingWindowVM.Detach();
                drawingWindowVM = null;
            }
            drawingWindow?.ForceClose();
            drawingWindow = null;

            inputAudioLevelMeter?.Dispose();
            inputAudioLevelMeter = null;
            outputAudioLevelMeter?.Dispose();
            outputAudioLevelMeter = null;
            // Clearing the error messages leaves the shared audio view model without stale errors
            // after this session.
            selectAudioDevicesVM.InputAudioDeviceErrorMessage = null;
            selectAudioDevicesVM.OutputAudioDeviceErrorMessage = null;

            lowDiskSpaceWindow?.ForceClose();
            lowDiskSpaceWindow = null;
            mutedMicrophoneWarningManager.Hide();

            cameraWindowHost?.Dispose();
            cameraWindowHost = null;

            if (controlWindowVM != null)
            {
                // Unsubscribed before closing the control window, so closing it cannot re-enter
                // `ControlWindowVM_PropertyChanged`.
                controlWindowVM.PropertyChanged -= ControlWindowVM_PropertyChanged;
                controlWindowVM = null;
            }
            controlWindow?.ForceClose();
            controlWindow = null;
            panelPlacer = null;

            overlayWindowManager?.Dispose();
            overlayWindowManager = null;

            if (stateManager != null)
            {
                // The handler is removed before the reference is dropped, so late state changes no
                // longer reach this session.
                stateManager.StateChanged -= StateManager_StateChanged;
                stateManager = null;
            }

            areaSelectionManager = null;
        }
    }
}
