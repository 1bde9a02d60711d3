/*
 * Runs an interactive scrolling screen capture: per-monitor overlay windows let the user pick an
 * area, then a capture engine, an auto-scroller and a live preview run over that area, and finally
 * an awaitable result carries the chosen action and a copy of the stitched image. Show builds the
 * state manager, selection manager and overlay contexts, and returns a task that completes only
 * when PerformAction or an error path calls TrySetResult or TrySetException. State changes toggle
 * the start panel, and the CaptureStarted event launches StartCapture, which creates the engine,
 * preview builder, rate limiter and auto-scroller. Engine and scroller events may arrive on other
 * threads, so handlers check the volatile IsClosing flag and send window work through the
 * dispatcher. Hide tears everything down and is always called before the result is completed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using AudioVideoCore;
using Common;
using CommunityToolkit.Mvvm.Input;
using Dalvator.Properties;
using Microsoft.Extensions.Logging;
using Windows.Win32;
using Windows.Win32.Foundation;

namespace Dalvator;

public class ScrollingCaptureWindowManager
{
    /// <summary>
    /// Interval handed to the ActionRateLimiter that schedules RenderPreview, so a stream of image
    /// updates does not each trigger a separate render.
    /// </summary>
    private static readonly TimeSpan MinPreviewRenderInterval = TimeSpan.FromMilliseconds(100);

    private readonly SettingsManager settingsManager;
    private readonly Settings settings;
    private readonly Dispatcher dispatcher;
    private readonly VideoModule videoModule;
    private readonly ScreenshotSaveFileDialog screenshotSaveFileDialog;
    private readonly ILoggerFactory loggerFactory;
    private readonly ILogger logger;

    /// <summary>
    /// Set on each Show and passed to the save dialog as the suggested name.
    /// </summary>
    private string baseFileName = null!;

    /// <summary>
    /// These fields are assigned in Show and StartCapture and reset to null in Hide, so they are
    /// only usable between those calls; the null-forgiving initializers only quiet the compiler.
    /// </summary>
    private OverlayWindowStateManager stateManager = null!;
    private AreaSelectionManager areaSelectionManager = null!;
    private OverlayWindowManager<OverlayContext> overlayWindowManager = null!;
    private TaskCompletionSource<ScreenshotEditingResult> resultTaskSource = null!;

    /// <summary>
    /// Created in StartCapture, so it stays null until the user starts a capture.
    /// </summary>
    private ScrollingCaptureEngine engine = null!;
    private readonly ScrollingCapturePanelPlacer panelPlacer;
    private readonly LastSelectionAreaStore lastSelectionAreaStore;
    private ScrollingCapturePreviewBuilder previewBuilder = null!;
    private ActionRateLimiter previewRenderLimiter = null!;
    private ScrollingCaptureAutoScroller autoScroller = null!;
    /// <summary>
    /// Count consecutive auto-scroller reports with the mouse inside or outside the capture area;
    /// each counter resets when the other one advances.
    /// </summary>
    private int mouseInsideCaptureAreaReportCount;
    private int mouseOutsideCaptureAreaReportCount;

    /// <summary>
    /// Read from engine and auto-scroller threads as well as the UI thread, hence the Volatile
    /// accessors.
    /// </summary>
    private bool _isClosing;
    private bool IsClosing
    {
        get => Volatile.Read(ref _isClosing);
        set => Volatile.Write(ref _isClosing, value);
    }

    public ScrollingCaptureWindowManager(
        SettingsManager settingsManager,
        Dispatcher dispatcher,
        VideoModule videoModule,
        ScreenshotSaveFileDialog screenshotSaveFileDialog,
        ILoggerFactory loggerFactory
    )
    {
        this.settingsManager = settingsManager;
        settings = settingsManager.Settings;
        this.dispatcher = dispatcher;
        this.videoModule = videoModule;
        this.screenshotSaveFileDialog = screenshotSaveFileDialog;
        this.loggerFactory = loggerFactory;

        logger = loggerFactory.CreateLogger<ScrollingCaptureWindowManager>();
        
        // Binds the store to the ScreenshotLastSelectionArea setting through a getter and a setter
        // lambda, so it can restore and persist the area without knowing the settings layout.
        lastSelectionAreaStore = new LastSelectionAreaStore(
            settingsManager,
            settings => settings.ScreenshotLastSelectionArea,
            (settings, area) => settings.ScreenshotLastSelectionArea = area
        );
        
        // The argument given to the placer depends on whether the panel windows can be excluded
        // from the captured frames.
        panelPlacer = new ScrollingCapturePanelPlacer(WindowCaptureExclusion.CanHideWindowsFromCapture() ? 100 : 25);
    }


    public async Task<ScreenshotEditingResult> Show(string baseFileName)
    {
        // Reset so that handlers work again after a previous session ended with Hide.
        IsClosing = false;
        this.baseFileName = baseFileName;
        var activeMonitor = VirtualScreen.GetActiveMonitor();

        stateManager = new OverlayWindowStateManager();
        // The state manager and selection manager must exist before the overlay manager is built,
        // because CreateOverlayContext passes both into every OverlayWindowVM and start panel VM.
        stateManager.StateChanged += StateManager_StateChanged;
        stateManager.CaptureStarted += StateManager_CaptureStarted;

        areaSelectionManager = new AreaSelectionManager();

        overlayWindowManager = new OverlayWindowManager<OverlayContext>(
            areaSelectionManager,
            CreateOverlayContext
        );
        overlayWindowManager.ShowAll();

        // Owning each panel to its overlay keeps it above that overlay; the explicit layout pass
        // gives the start, action and preview windows valid ActualWidth and ActualHeight before
        // ShowStartPanel, StartCapture and RenderPreview measure them. The message window is laid
        // out later, after its text is set.
        foreach (var context in overlayWindowManager.Contexts)
        {
            context.StartWindow.Owner = context.OverlayWindow;
            context.ActionWindow.Owner = context.OverlayWindow;
            context.PreviewWindow.Owner = context.OverlayWindow;
            context.MessageWindow.Owner = context.OverlayWindow;

            context.StartWindow.EnsureLayoutUpdated();
            context.ActionWindow.EnsureLayoutUpdated();
            context.PreviewWindow.EnsureLayoutUpdated();
        }

        overlayWindowManager.CreateSelectionHints(vm =>
            new SelectionHintObjectVM(vm, "Icon.ScrollingCapture.Small")
        );

        // Activating the overlay on the active monitor gives it keyboard focus, so Escape and
        // other shortcuts work at once.
        overlayWindowManager.GetContextForMonitor(activeMonitor.MonitorName).OverlayWindow.Activate();
        
        // A restored area can move the state to Selected, which through StateManager_StateChanged
        // shows the start panel right away.
        if (settings.UseLastSelectionArea)
        {
            lastSelectionAreaStore.TryRestore(overlayWindowManager, stateManager, areaSelectionManager);
        }

        resultTaskSource = new TaskCompletionSource<ScreenshotEditingResult>();
        return await resultTaskSource.Task;
    }

    /// <summary>
    /// Sets IsClosing first so that handlers already queued or running on other threads bail out.
    /// Every step checks for null, so repeat calls are harmless; PerformAction and both error paths
    /// rely on this.
    /// </summary>
    public void Hide()
    {
        IsClosing = true;
        StopCapture();

        overlayWindowManager?.Dispose();
        overlayWindowManager = null!;

        if (engine != null)
        {
            // Handlers are removed before disposal so a late event cannot reach a disposed engine
            // or a manager whose fields are already null.
            engine.ReachedMaxHeight -= Engine_ReachedMaxHeight;
            engine.Image.Updated -= Image_Updated;
            engine.Dispose();
            engine = null!;
        }

        previewBuilder?.Dispose();
        previewBuilder = null!;

        previewRenderLimiter?.Dispose();
        previewRenderLimiter = null!;

        if (stateManager != null)
        {
            stateManager.StateChanged -= StateManager_StateChanged;
            stateManager.CaptureStarted -= StateManager_CaptureStarted;
            stateManager = null!;
        }

        areaSelectionManager = null!;
    }

    private void StateManager_StateChanged(object sender, OverlayWindowStateChangedEventArgs e)
    {
        if (IsClosing) return;

        switch (stateManager.State)
        {
            case OverlayWindowState.Selecting:
            case OverlayWindowState.MovingFrame:
            case OverlayWindowState.ResizingFrame:
            case OverlayWindowState.AdjustingFrame:
                HideStartPanel();
                break;
            case OverlayWindowState.Selected:
                // Selected can also be reached with no area, after a right-click clears it, and
                // then no start panel is shown.
                if (areaSelectionManager.HasArea)
                {
                    ShowStartPanel(overlayWindowManager.GetContext(areaSelectionManager.Owner!)!);
                }
                break;
            // Cancelling the overlay ends the session like the Close action, with no image.
            case OverlayWindowState.Canceled:
                PerformAction(ScreenshotEditingAction.Close);
                break;
            default:
                // Ignore the state (although we're assuming we have a complete list of possible states here, just in case)
                break;
        }
    }

    /// <summary>
    /// async void event handler; StartCapture catches its own exceptions and reports them through
    /// the result task.
    /// </summary>
    private async void StateManager_CaptureStarted(object? sender, EventArgs e)
    {
        if (IsClosing) return;
        await StartCapture();
    }

    private void OverlayWindow_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (IsClosing) return;

        // A right click on a selected area discards it and returns to the Selected state with no
        // area, instead of cancelling the whole overlay.
        var context = overlayWindowManager.GetSelectedContext()?.OverlayWindowVM;
        if (context != null && stateManager.State == OverlayWindowState.Selected && !stateManager.IsCapturing)
        {
            // Passing through Selecting fires StateChanged, which hides the start panel; the
            // second SetState reaches Selected with no area, so HasArea is false and the panel
            // stays hidden.
            stateManager.SetState(OverlayWindowState.Selecting, context);
            areaSelectionManager.Clear();
            stateManager.SetState(OverlayWindowState.Selected, null);
            HideStartPanel();

            e.Handled = true;
        }
    }

    private void ActionWindowVM_ActionSelected(object? sender, ScreenshotEditingActionSelectedEventArgs e)
    {
        PerformAction(e.Action);
    }

    /// <summary>
    /// Shared by the overlay and all panel windows. Escape closes and Ctrl+A selects the whole
    /// screen in any state; other keys go to the selected overlay VM first. If the VM does not
    /// consume a key, Return starts the capture once an area is selected. During capture, Return
    /// uploads, Ctrl+S saves and Ctrl+C or Ctrl+Insert copies.
    /// </summary>
    private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (IsClosing) return;

        var context = overlayWindowManager.GetSelectedContext()?.OverlayWindowVM;
        switch (e.Key)
        {
            case Key.Escape:
                if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                {
                    PerformAction(ScreenshotEditingAction.Close);
                    return;
                }

                break;
            case Key.A:
                if (e.KeyboardDevice.Modifiers == ModifierKeys.Control)
                {
                    // With nothing selected yet, fall back to the overlay that received the key;
                    // for a panel window the cast yields null and nothing happens.
                    context ??= (sender as OverlayWindow)?.DataContext as OverlayWindowVM;
                    if (context != null && stateManager.State == OverlayWindowState.Selected &&
                        !stateManager.IsCapturing)
                    {
                        context.SelectAllScreenCommand.ExecuteIfCan();
                    }

                    // Marked handled even when the command could not run, so Ctrl+A never reaches
                    // other handlers.
                    e.Handled = true;
                    return;
                }

                break;
        }

        if (context == null) return;

        // A true result means the VM consumed the key, for example to adjust the frame, so no
        // capture shortcut is applied.
        if (context.ProcessKey(e.Key, e.KeyboardDevice.Modifiers)) return;

        if (stateManager.State == OverlayWindowState.Selected &&
            !stateManager.IsCapturing &&
            e.Key == Key.Return &&
            e.KeyboardDevice.Modifiers == ModifierKeys.None)
        {
            stateManager.StartCapture();
        }
        else if (stateManager.IsCapturing)
        {
            switch (e.Key)
            {
                case Key.Return:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        PerformAction(ScreenshotEditingAction.UploadToCloud);
                    }

                    break;
                case Key.S:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.Control)
                    {
                        PerformAction(ScreenshotEditingAction.SaveToFile);
                    }

                    break;
                case Key.C:
                case Key.Insert:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.Control)
                    {
                        PerformAction(ScreenshotEditingAction.CopyToClipboard);
                    }

                    break;
            }
        }
    }

    [AnyThread]
    private void AutoScroller_MousePositionReport(object sender, MousePositionReportEventArgs e)
    {
        // Counter updates and window changes run on the UI thread because reports come from the
        // auto-scroller's own thread.
        dispatcher.InvokeIfRequired(() =>
        {
            if (IsClosing) return;

            if (e.IsMouseInsideCaptureArea)
            {
                mouseInsideCaptureAreaReportCount++;
                mouseOutsideCaptureAreaReportCount = 0;
                HideMessagePanel();

                // Injection is withheld for the first two reports in a row inside the area. For
                // example, three inside reports give counts 1, 2 and 3, so only the third and
                // later ones keep CanInject unchanged.
                if (mouseInsideCaptureAreaReportCount < 3)
                {
                    e.CanInject = false;
                }
            }
            else
            {
                // Over the action panel counts as neither inside nor outside, so moving to the
                // buttons never shows the hint.
                if (IsMouseOverActionPanel())
                {
                    mouseInsideCaptureAreaReportCount = 0;
                    mouseOutsideCaptureAreaReportCount = 0;
                    HideMessagePanel();
                    return;
                }

                mouseInsideCaptureAreaReportCount = 0;
                mouseOutsideCaptureAreaReportCount++;

                // Equality, not greater-or-equal, shows the hint only once per run of outside
                // reports: the fourth and later reports leave it as it is.
                if (mouseOutsideCaptureAreaReportCount == 3)
                {
                    ShowMessagePanel(Resources.ScrollingCapture_Message_AutoScrollHint);
                }
            }
        });
    }

    [AnyThread]
    private void Engine_ReachedMaxHeight(object? sender, EventArgs e)
    {
        if (IsClosing) return;

        // Stopped on the raising thread straight away; only the message needs the dispatcher,
        // where IsClosing is checked again because Hide may have run in between.
        StopCapture();

        dispatcher.InvokeIfRequired(() =>
        {
            if (IsClosing) return;
            ShowMessagePanel(Resources.ScrollingCapture_Message_ReachedMaxHeight);
        });
    }

    [AnyThread]
    private void Image_Updated(object? sender, ScrollingCaptureImageUpdatedEventArgs e)
    {
        if (IsClosing) return;
        // Null-conditional because Hide can clear these fields from the UI thread while the engine
        // is still raising updates.
        previewBuilder?.OnSourceUpdated(e.ModifiedFromRow);
        previewRenderLimiter?.Run();
    }

    private void PerformAction(ScreenshotEditingAction action)
    {
        if (IsClosing) return;

        RawImage? image = null;
        string? fileName = null;

        logger.LogInformation("Scrolling capture action: {action}", action);
        try
        {
            // Capture is stopped before anything else so the image no longer changes while it is
            // copied; a canceled save dialog leaves it stopped.
            StopCapture();

            if (action == ScreenshotEditingAction.SaveToFile)
            {
                fileName = screenshotSaveFileDialog.Show(baseFileName);
                if (fileName == null) return; // The dialog was canceled, go back to editing
            }

            if (action != ScreenshotEditingAction.Close)
            {
                // The engine image is copied into a new BGRA buffer of the same width and height,
                // and the caller of Show takes ownership of it through the result. If a later step
                // throws, the catch block disposes it.
                image = new UnmanagedRawImage(new ImageFormat(engine.Image.Width, engine.Image.Height, PixelFormat.BGRA));
                engine.Image.CopyTo(image);
                lastSelectionAreaStore.Save(areaSelectionManager);
            }

            // Hide runs before the result is set, so the windows are already gone if the awaiting
            // continuation runs inline.
            Hide();
            resultTaskSource.TrySetResult(new ScreenshotEditingResult(action, image, fileName));
        }
        catch (Exception ex)
        {
            image?.Dispose();
            Hide();
            resultTaskSource.TrySetException(ex);
        }
    }

    private OverlayContext CreateOverlayContext(MonitorInfo monitor)
    {
        // Every window created here gets the shared key handler, so shortcuts work whichever
        // window has focus. The message window gets no DataContext; its text is set directly
        // through SetMessage.
        var overlayWindow = new OverlayWindow(createForVideo: true);
        overlayWindow.PreviewKeyDown += Window_PreviewKeyDown;
        overlayWindow.PreviewMouseRightButtonDown += OverlayWindow_PreviewMouseRightButtonDown;

        var overlayWindowVM = new OverlayWindowVM(
            stateManager,
            areaSelectionManager,
            overlayWindow,
            monitor.GetScaleFactor(),
            new Size(192, 192)
        );

        var startWindow = new ScrollingCaptureStartWindow();
        startWindow.PreviewKeyDown += Window_PreviewKeyDown;
        startWindow.DataContext = new ScrollingCaptureStartWindowVM(stateManager);

        var actionWindow = new ScrollingCaptureActionWindow();
        actionWindow.PreviewKeyDown += Window_PreviewKeyDown;
        var actionWindowVM = new ScreenshotEditingActionWindowVM();
        actionWindowVM.ActionSelected += ActionWindowVM_ActionSelected;
        actionWindow.DataContext = actionWindowVM;

        var previewWindow = new ScrollingCapturePreviewWindow();
        previewWindow.PreviewKeyDown += Window_PreviewKeyDown;
        previewWindow.DataContext = new ScrollingCapturePreviewWindowVM(loggerFactory.CreateLogger<ScrollingCapturePreviewWindowVM>());

        var messageWindow = new ScrollingCaptureMessageWindow();
        messageWindow.PreviewKeyDown += Window_PreviewKeyDown;

        return new OverlayContext(monitor, overlayWindow, overlayWindowVM, startWindow, actionWindow, previewWindow, messageWindow);
    }

    private async Task StartCapture()
    {
        try
        {
            // Overlays on other monitors are closed and only the selected monitor keeps its
            // windows for the rest of the session.
            var overlayContext = overlayWindowManager.GetSelectedContext();
            if (overlayContext == null) return;
            overlayWindowManager.CloseAllExceptSelected();
            HideStartPanel();

            var actionWindowSize = new Size(overlayContext.ActionWindow.ActualWidth, overlayContext.ActionWindow.ActualHeight);

            // Aspect ratio 1.0 is used because no image exists yet; CalculatePanelRects takes no
            // selection area, so the rect comes from the placements last computed in
            // ShowStartPanel.
            panelPlacer.CalculatePanelRects(
                actionWindowSize,
                1.0,
                out var actionRect,
                out _
            );

            overlayContext.ActionWindow.SetPosition(overlayContext.OverlayWindow.PointToScreen(actionRect.Location));

            // The same area, in relative screen coordinates, is given to both the engine and the
            // auto-scroller.
            var captureArea = areaSelectionManager.GetAreaInRelativeScreenCoordinates();

            engine = new ScrollingCaptureEngine(
                videoModule,
                captureArea,
                overlayContext.Monitor.MonitorName,
                loggerFactory
            );

            // Handlers, preview builder and limiter are all set up before Start, so the first
            // image updates already find them in place.
            engine.ReachedMaxHeight += Engine_ReachedMaxHeight;
            engine.Image.Updated += Image_Updated;

            previewBuilder = new ScrollingCapturePreviewBuilder(engine.Image);

            previewRenderLimiter = new ActionRateLimiter(
                dispatcher,
                MinPreviewRenderInterval,
                RenderPreview,
                DispatcherPriority.Background
            );

            await engine.Start();
            // The user may have closed the session while the engine was starting; then the action
            // panel and auto-scroller are not created.
            if (IsClosing) return;

            overlayContext.ActionWindow.ShowWindow();
            overlayContext.OverlayWindow.Activate();
            // Fresh counters per capture, so streaks from a previous capture do not carry over.
            mouseInsideCaptureAreaReportCount = 0;
            mouseOutsideCaptureAreaReportCount = 0;

            autoScroller = new ScrollingCaptureAutoScroller(
                overlayContext.Monitor.MonitorName,
                captureArea,
                loggerFactory
            );

            autoScroller.MousePositionReport += AutoScroller_MousePositionReport;
            autoScroller.Start();
        }
        catch (Exception ex)
        {
            // Any failure during setup ends the session and surfaces the exception to the caller
            // of Show.
            Hide();
            resultTaskSource.TrySetException(ex);
        }
    }

    /// <summary>
    /// Called from the engine thread through Engine_ReachedMaxHeight as well as from the UI thread.
    /// The engine is stopped but not disposed, so PerformAction can still copy its image.
    /// </summary>
    [AnyThread]
    private void StopCapture()
    {
        if (autoScroller != null)
        {
            autoScroller.MousePositionReport -= AutoScroller_MousePositionReport;
            autoScroller.Dispose();
            autoScroller = null!;
        }

        engine?.Stop();
    }

    /// <summary>
    /// Run by the rate limiter on the dispatcher; returns false when nothing was rendered, either
    /// when closing, when the image has no rows yet, or when no context is selected.
    /// </summary>
    private bool RenderPreview()
    {
        if (IsClosing) return false;

        if (engine.Image.Height == 0) return false;

        var overlayContext = overlayWindowManager.GetSelectedContext();
        if (overlayContext == null) return false;

        var actionWindowSize = new Size(overlayContext.ActionWindow.ActualWidth, overlayContext.ActionWindow.ActualHeight);

        // The preview rect follows the image's current aspect ratio, so it changes shape as the
        // stitched image grows taller.
        panelPlacer.CalculatePanelRects(
            actionWindowSize,
            engine.Image.AspectRatio,
            out _,
            out var previewRect
        );

        var previewWindow = overlayContext.PreviewWindow;

        ((ScrollingCapturePreviewWindowVM)previewWindow.DataContext).RenderPreview(
            previewBuilder,
            previewRect.Size,
            overlayContext.Monitor.GetScaleFactor()
        );

        // The window is sized to the rect in overlay units and its position is converted to screen
        // coordinates through the overlay.
        previewWindow.Width = previewRect.Width;
        previewWindow.Height = previewRect.Height;
        previewWindow.SetPosition(overlayContext.OverlayWindow.PointToScreen(previewRect.Location));
        previewWindow.ShowWindow();

        return true;
    }

    private void ShowStartPanel(OverlayContext overlayContext)
    {
        var panelSize = new Size(overlayContext.StartWindow.ActualWidth, overlayContext.StartWindow.ActualHeight);
        var boundary = new Rect(
            0, 0,
            overlayContext.OverlayWindow.ActualWidth,
            overlayContext.OverlayWindow.ActualHeight
        );

        // Computes placements from the selected area within the overlay's own bounds; the
        // following CalculatePanelRects, and the later calls in StartCapture and RenderPreview,
        // use them.
        panelPlacer.CalculatePanelPlacements(panelSize, areaSelectionManager.Area, boundary);

        panelPlacer.CalculatePanelRects(
            panelSize,
            1.0,
            out var panelRect,
            out _
        );

        overlayContext.StartWindow.SetPosition(overlayContext.OverlayWindow.PointToScreen(panelRect.Location));
        overlayContext.StartWindow.ShowWindow();
    }

    private void HideStartPanel()
    {
        foreach (var context in overlayWindowManager.Contexts)
        {
            context.StartWindow.HideWindow();
        }
    }

    private void ShowMessagePanel(string message)
    {
        var overlayContext = overlayWindowManager.GetSelectedContext();
        if (overlayContext == null) return;

        var messageWindow = overlayContext.MessageWindow;

        // The window is hidden and laid out again after the text changes, so ActualWidth and
        // ActualHeight match the new message before placement.
        messageWindow.HideWindow();
        messageWindow.SetMessage(message);
        messageWindow.EnsureLayoutUpdated();

        var panelSize = new Size(messageWindow.ActualWidth, messageWindow.ActualHeight);
        var boundary = new Rect(
            0, 0,
            overlayContext.OverlayWindow.ActualWidth,
            overlayContext.OverlayWindow.ActualHeight
        );

        panelPlacer.CalculateMessagePanelRect(
            panelSize,
            areaSelectionManager.Area,
            boundary,
            out var panelRect
        );

        messageWindow.SetPosition(overlayContext.OverlayWindow.PointToScreen(panelRect.Location));
        messageWindow.ShowWindow();
    }

    private void HideMessagePanel()
    {
        overlayWindowManager.GetSelectedContext()?.MessageWindow.HideWindow();
    }

    private bool IsMouseOverActionPanel()
    {
        var actionWindow = overlayWindowManager.GetSelectedContext()?.ActionWindow;
        if (actionWindow == null) return false;

        // A failed cursor query or no window under the cursor counts as not over the panel.
        if (!PInvoke.GetCursorPos(out var cursorScreenPosition)) return false;

        var hWnd = PInvoke.WindowFromPoint(cursorScreenPosition);
        if (hWnd.IsNull) return false;

        // Compares the window under the cursor with the action window's native handle.
        return hWnd == new WindowInteropHelper(actionWindow).Handle;
    }

    /// <summary>
    /// Extends the base overlay context with the four panel windows of one monitor; the constructor
    /// rejects null windows, and disposal force-closes all four panels before the base disposes the
    /// overlay itself.
    /// </summary>
    private sealed class OverlayContext : OverlayWindowContext
    {
        public ScrollingCaptureStartWindow StartWindow { get; }
        public ScrollingCaptureActionWindow ActionWindow { get; }
        public ScrollingCapturePreviewWindow PreviewWindow { get; }
        public ScrollingCaptureMessageWindow MessageWindow { get; }

        public OverlayContext(
            MonitorInfo monitor,
            OverlayWindow overlayWindow,
            OverlayWindowVM overlayWindowVM,
            ScrollingCaptureStartWindow startWindow,
            ScrollingCaptureActionWindow actionWindow,
            ScrollingCapturePreviewWindow previewWindow,
            ScrollingCaptureMessageWindow messageWindow
        ) : 
            base(monitor, overlayWindow, overlayWindowVM)
        {
            StartWindow = startWindow ?? throw new ArgumentNullException(nameof(startWindow));
            ActionWindow = actionWindow ?? throw new ArgumentNullException(nameof(actionWindow));
            PreviewWindow = previewWindow ?? throw new ArgumentNullException(nameof(previewWindow));
            MessageWindow = messageWindow ?? throw new ArgumentNullException(nameof(messageWindow));
        }

        protected override void Dispose(bool disposing)
        {
            // Panels are closed only on explicit disposal, then the base class releases its own
            // resources.
            if (disposing)
            {
                StartWindow.ForceClose();
                ActionWindow.ForceClose();
                PreviewWindow.ForceClose();
                MessageWindow.ForceClose();
            }

            base.Dispose(disposing);
        }
    }
}
