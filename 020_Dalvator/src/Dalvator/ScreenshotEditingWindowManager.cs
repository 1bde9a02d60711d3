/*
 * Runs one screenshot editing session across all monitors. Show captures each monitor into a
 * shared-memory image and builds, per monitor, an overlay window with drawing, action and AI panel
 * windows. It then awaits a TaskCompletionSource that is completed later from event handlers.
 * Overlay state changes decide when panels are shown or hidden, and key, wheel and right-click
 * handlers send input to the selected overlay's view model, the visual object editor or
 * PerformAction. PerformAction is the only place here that completes the task: it renders the
 * selected area into a new image, optionally prints it, calls Hide and sets the result or
 * exception. Hide resets the session fields to null, which is why each input handler first checks
 * stateManager.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using AudioVideoCore;
using Common;
using Dalvator.Commands;
using Microsoft.Extensions.Logging;
using VideoModuleContract;
using Rectangle = System.Drawing.Rectangle;

namespace Dalvator
{
    // This class management overlay windows and editing panels:
    // - rectangle selection;
    // - editing panels;
    // - displaying screenshot and other content;
    // - handling drawing stuff;
    // - gathering image for result;
    // - saving settings.

    public class ScreenshotEditingWindowManager
    {
        private readonly SettingsManager settingsManager;
        private readonly Settings settings;
        private readonly ScreenshotCapturer screenshotCapturer;
        private readonly ScreenshotSaveFileDialog screenshotSaveFileDialog;
        private readonly ILoggerFactory loggerFactory;
        private readonly ILogger logger;

        /// <summary>
        /// Suggested file name for the save dialog; replaced on every Show call.
        /// </summary>
        private string baseFileName = null!;

        /// <summary>
        /// Per-session objects: Show creates them and Hide resets them to null, so they are usable
        /// only between those two calls.
        /// </summary>
        private OverlayWindowStateManager stateManager = null!;
        private AreaSelectionManager areaSelectionManager = null!;
        private OverlayWindowManager<OverlayContext> overlayWindowManager = null!;
        private DrawingWindowVM drawingWindowVM = null!;
        private UndoManager undoManager = null!;
        private VisualObjectEditor visualObjectEditor = null!;

        /// <summary>
        /// Decides whether panels appear once an area is selected or the default action runs at
        /// once; seeded in Show from settings and the Ctrl key.
        /// </summary>
        private ScreenshotEditorShowState screenshotEditorShowState = null!;
        /// <summary>
        /// Created once in the constructor, so unlike the session fields it survives Hide and keeps
        /// working across sessions.
        /// </summary>
        private readonly LastSelectionAreaStore lastSelectionAreaStore;
        private CtrlPressWatcher ctrlPressWatcher = null!;
        /// <summary>
        /// Makes ShowPanels restore the last used drawing tool only on the first panel display of a
        /// session; Show resets it.
        /// </summary>
        private bool selectedToolRestored;

        /// <summary>
        /// Show awaits this task; PerformAction completes it with either a result or an exception.
        /// </summary>
        private TaskCompletionSource<ScreenshotEditingResult> resultTaskSource = null!;

        public ScreenshotEditingWindowManager(
            SettingsManager settingsManager, ScreenshotCapturer screenshotCapturer,
            ScreenshotSaveFileDialog screenshotSaveFileDialog, ILoggerFactory loggerFactory)
        {
            this.settingsManager = settingsManager;
            this.settings = settingsManager.Settings;
            this.screenshotCapturer = screenshotCapturer;
            this.screenshotSaveFileDialog = screenshotSaveFileDialog;
            this.loggerFactory = loggerFactory;
            logger = loggerFactory.CreateLogger<ScreenshotEditingWindowManager>();

            // The two lambdas let the store read and write ScreenshotLastSelectionArea on the
            // settings object.
            lastSelectionAreaStore = new LastSelectionAreaStore(
                settingsManager, s => s.ScreenshotLastSelectionArea,
                (s, area) => s.ScreenshotLastSelectionArea = area);
        }

        /// <summary>
        /// Shows windows and returns task that finishes with a result when user confirms selection and stuff (e.g. copy to clipboard) or an exception.
        /// </summary>
        public async Task<ScreenshotEditingResult> Show(string baseFileName, CommandInvokeType commandInvokeType)
        {
            this.baseFileName = baseFileName;

            // Taken before any overlay exists, so the overlay on the monitor that was active can
            // be activated at the end.
            var activeMonitor = VirtualScreen.GetActiveMonitor();

            this.stateManager = new OverlayWindowStateManager();
            // Panel visibility and the automatic default action are driven from this handler.
            this.stateManager.StateChanged += StateManager_StateChanged;

            this.areaSelectionManager = new AreaSelectionManager();

            var shouldShow = settings.ShouldShowEditor;
            this.ctrlPressWatcher = new CtrlPressWatcher();
            // Holding Ctrl when the command is not invoked by hotkey inverts the saved preference.
            // For example, ShouldShowEditor true with Ctrl down gives false, so the default action
            // runs as soon as an area is selected.
            if (commandInvokeType != CommandInvokeType.Hotkey && ctrlPressWatcher.IsDown)
            {
                shouldShow = !shouldShow;
            }
            this.screenshotEditorShowState = new ScreenshotEditorShowState(shouldShow);
            // Later Ctrl presses can flip the flag again, but only before an area exists (see
            // CtrlPressWatcher_Pressed).
            this.ctrlPressWatcher.Pressed += CtrlPressWatcher_Pressed;

            var images = new Dictionary<string, SharedMemoryRawImage>();
            // Monitors are captured one after another. Each capture goes into shared memory whose
            // name is passed to the capturer, and the images are keyed by monitor name for
            // CreateOverlayContext.
            foreach (var monitor in VirtualScreen.GetMonitors())
            {
                var monitorRect = monitor.GetRectangle();
                // BGRA buffer sized to the monitor rectangle in pixels.
                var image = new SharedMemoryRawImage(new ImageFormat(monitorRect.Size, PixelFormat.BGRA));

                await screenshotCapturer.CaptureAsync(
                    monitor.MonitorName,
                    monitorRect,
                    image.SharedMemoryName!,
                    settings.DrawCursorOnScreenshot,
                    ScreenCaptureApi.GDI);
                // Dictionary.Add throws if two monitors report the same name.
                images.Add(monitor.MonitorName, image);
            }

            this.undoManager = new UndoManager(loggerFactory.CreateLogger<UndoManager>());
            // A single view model is shared as DataContext by the drawing windows of every
            // monitor.
            this.drawingWindowVM = new DrawingWindowVM(stateManager, undoManager, DrawingWindowVM.AllTools);

            var actionWindowVM = new ScreenshotEditingActionWindowVM();
            var aiWindowVM = new ScreenshotEditingAiWindowVM();
            // Both panels route their selections through the same handler into PerformAction.
            actionWindowVM.ActionSelected += ActionWindowVM_ActionSelected;
            aiWindowVM.ActionSelected += ActionWindowVM_ActionSelected;

            // The context factory reads stateManager, areaSelectionManager, drawingWindowVM and
            // the captured images, so all of them are created above first.
            overlayWindowManager = new OverlayWindowManager<OverlayContext>(
                areaSelectionManager, monitor => CreateOverlayContext(monitor, images[monitor.MonitorName], actionWindowVM, aiWindowVM));
            overlayWindowManager.ShowAll();
            // Each panel gets the overlay of its own monitor as owner. ShowPanels later places
            // panels using their ActualWidth and ActualHeight, read before the panels are shown.
            foreach (var context in overlayWindowManager.Contexts)
            {
                var overlayWindow = context.OverlayWindow;
                context.DrawingWindow.Owner = overlayWindow;
                context.ActionWindow.Owner = overlayWindow;
                context.AiWindow.Owner = overlayWindow;

                context.DrawingWindow.EnsureLayoutUpdated();
                context.ActionWindow.EnsureLayoutUpdated();
                context.AiWindow.EnsureLayoutUpdated();
            }

            this.visualObjectEditor = new VisualObjectEditor(
                settingsManager, drawingWindowVM, overlayWindowManager.Contexts, areaSelectionManager, stateManager, undoManager,
                NumberingMode.FirstFree);
            // Every overlay starts with a selection hint until an area is chosen.
            CreateSelectionHintObjects();

            overlayWindowManager.GetContextForMonitor(activeMonitor.MonitorName).OverlayWindow.Activate();

            // Must exist before any handler can reach PerformAction, which completes it; it is
            // recreated for each session.
            this.resultTaskSource = new TaskCompletionSource<ScreenshotEditingResult>();
            this.selectedToolRestored = false;
            visualObjectEditor.RestoreSettings();
            if (settings.UseLastSelectionArea)
            {
                lastSelectionAreaStore.TryRestore(overlayWindowManager, stateManager, areaSelectionManager);
            }

            // Resumes only after PerformAction has set a result or exception, and by then Hide has
            // already run.
            return await resultTaskSource.Task;
        }

        /// <summary>
        /// Ends the session: unsubscribes from state changes, disposes the overlay manager and Ctrl
        /// watcher, and drops the session objects. A second call finds the fields null and only
        /// reassigns null.
        /// </summary>
        public void Hide()
        {
            if (stateManager != null)
            {
                stateManager.StateChanged -= StateManager_StateChanged;
                stateManager = null!;
            }

            overlayWindowManager?.Dispose();
            overlayWindowManager = null!;

            ctrlPressWatcher?.Dispose();
            ctrlPressWatcher = null!;

            visualObjectEditor = null!;
            drawingWindowVM = null!;
            undoManager = null!;
            areaSelectionManager = null!;

            screenshotEditorShowState = null!;
        }

        /// <summary>
        /// Translates each new overlay state into panel visibility, hint creation or a final
        /// action.
        /// </summary>
        private void StateManager_StateChanged(object? sender, OverlayWindowStateChangedEventArgs e)
        {
            switch (stateManager.State)
            {
                case OverlayWindowState.Selecting:
                    HidePanels();
                    break;
                case OverlayWindowState.AdjustingFrame:
                    break;
                case OverlayWindowState.MovingFrame:
                case OverlayWindowState.ResizingFrame:
                    HidePanels();
                    break;
                case OverlayWindowState.Selected:
                    // With an area and ShouldShow set, panels appear on the selected monitor. With
                    // ShouldShow cleared, the default action runs immediately. With no area, which
                    // happens after a right-click clear, the hints come back.
                    if (areaSelectionManager.HasArea)
                    {
                        if (screenshotEditorShowState.ShouldShow)
                        {
                            var context = overlayWindowManager.GetSelectedContext()!;
                            ShowPanels(context);

                            // For example, when a frame resize ends and a drawing tool is still
                            // chosen, the state moves on to DrawingToolSelected so the user can
                            // draw right away.
                            if (e.Old.In(OverlayWindowState.Selecting, OverlayWindowState.MovingFrame, OverlayWindowState.ResizingFrame, OverlayWindowState.AdjustingFrame) && drawingWindowVM.SelectedTool != DrawingTool.None)
                            {
                                stateManager.SetState(OverlayWindowState.DrawingToolSelected);
                            }
                        }
                        else
                        {
                            PerformAction(ScreenshotEditingAction.Default);
                        }
                    }
                    else
                    {
                        CreateSelectionHintObjects();
                    }
                    break;
                case OverlayWindowState.DrawingToolSelected:
                    if (areaSelectionManager.HasArea)
                    {
                        var context = overlayWindowManager.GetSelectedContext()!;
                        ShowPanels(context);
                    }

                    break;
                case OverlayWindowState.DrawingObject:
                    // Panels stay visible while number or text objects are placed, and while the
                    // drawing happens in another overlay than the selected one.
                    if (drawingWindowVM.SelectedTool.In(DrawingTool.Number, DrawingTool.Text) || overlayWindowManager.GetSelectedContext()?.OverlayWindowVM != stateManager.ActiveWindowVM)
                        break;
                    HidePanels();
                    break;
                case OverlayWindowState.MovingObject:
                case OverlayWindowState.ResizingObject:
                    // As above, panels hide only when the moved or resized object is in the
                    // selected overlay.
                    if (overlayWindowManager.GetSelectedContext()?.OverlayWindowVM != stateManager.ActiveWindowVM)
                        break;
                    HidePanels();
                    break;
                case OverlayWindowState.ReadyToMoveObject:
                    break;
                case OverlayWindowState.EditingText:
                    break;
                case OverlayWindowState.Canceling:
                    // Canceling only clears and hides; the session ends in the Canceled state
                    // through Close.
                    areaSelectionManager.Clear();
                    HidePanels();
                    break;
                case OverlayWindowState.Canceled:
                    PerformAction(ScreenshotEditingAction.Close);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The editor gets the right-click first, for its own objects. If it leaves the click
        /// unhandled and an area is selected, the area is cleared instead.
        /// </summary>
        private void OverlayWindow_PreviewMouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (stateManager == null)
            {
                return;
            }

            visualObjectEditor.OverlayWindow_PreviewMouseRightButtonDown(sender, e);
            if (e.Handled)
            {
                return;
            }

            var selectedContext = overlayWindowManager.GetSelectedContext();
            var vm = selectedContext?.OverlayWindowVM;
            if (vm is not null && stateManager.State.In(OverlayWindowState.Selected, OverlayWindowState.DrawingToolSelected))
            {
                // Passing through Selecting with this view model marks it as the active window.
                // Returning to Selected with no area then makes the state handler recreate the
                // hints.
                stateManager.SetState(OverlayWindowState.Selecting, activeWindowVM: vm);
                areaSelectionManager.Clear();
                stateManager.SetState(OverlayWindowState.Selected);

                HidePanels();

                e.Handled = true;
            }
        }

        private void ActionWindowVM_ActionSelected(object? sender, ScreenshotEditingActionSelectedEventArgs e)
        {
            PerformAction(e.Action);
        }

        /// <summary>
        /// Toggles the show flag only before an area exists. Because &amp;&amp; binds tighter than
        /// ||, this covers Selected without an area, or any Selecting.
        /// </summary>
        private void CtrlPressWatcher_Pressed(object? sender, EventArgs e)
        {
            if (stateManager == null)
            {
                return;
            }

            if (stateManager.State == OverlayWindowState.Selected && !areaSelectionManager.HasArea ||
                stateManager.State == OverlayWindowState.Selecting)
            {
                screenshotEditorShowState.ToggleShouldShow();
            }
        }

        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (stateManager == null)
            {
                return;
            }

            // Keys pressed while a combo box drop-down is open are left for the combo box.
            if (e.Source is System.Windows.Controls.ComboBox { IsDropDownOpen: true })
            {
                return;
            }

            // Escape is checked before the text box test, so it closes the session even while text
            // is being edited.
            if (e.Key == System.Windows.Input.Key.Escape && e.KeyboardDevice.Modifiers == default)
            {
                e.Handled = true;
                PerformAction(ScreenshotEditingAction.Close);
            }
            else if (e.OriginalSource is System.Windows.Controls.TextBox)
            {
                // User isn't allowed to use shortcuts when editing text in e.g. textbox.
                return;
            }
            else
            {
                if (e.Key == System.Windows.Input.Key.A && e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.Control)
                {
                    // Uses the selected overlay's view model, or else the overlay window that
                    // received the key.
                    var vm = overlayWindowManager.GetSelectedContext()?.OverlayWindowVM ?? (sender as OverlayWindow)?.DataContext as OverlayWindowVM;
                    if (vm is not null && stateManager.State.In(OverlayWindowState.Selected, OverlayWindowState.DrawingToolSelected))
                    {
                        // Selecting the whole screen forces the panels on, even if Ctrl toggled
                        // them off.
                        screenshotEditorShowState.SetShouldShow(true);
                        vm.SelectAllScreenCommand.ExecuteIfCan();
                    }

                    // Marked handled even when the current state prevents select-all.
                    e.Handled = true;
                }
                else
                {
                    var currentVM = overlayWindowManager.GetSelectedContext()?.OverlayWindowVM;
                    if (currentVM is not null)
                    {
                        // The overlay's view model gets each remaining key first; if it consumes
                        // the key, no shortcut runs.
                        if (currentVM.ProcessKey(e.Key, e.KeyboardDevice.Modifiers))
                        {
                            return;
                        }

                        switch (e.Key)
                        {
                            case System.Windows.Input.Key.Return when e.KeyboardDevice.Modifiers == default:
                                PerformAction(ScreenshotEditingAction.UploadToCloud);
                                break;
                            case System.Windows.Input.Key.C when e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.Control:
                            case System.Windows.Input.Key.Insert when e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.Control:
                                PerformAction(ScreenshotEditingAction.CopyToClipboard);
                                break;
                            case System.Windows.Input.Key.P when e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.Control:
                                PerformAction(ScreenshotEditingAction.Print);
                                break;
                            case System.Windows.Input.Key.S when e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.Control:
                                PerformAction(ScreenshotEditingAction.SaveToFile);
                                break;
                            default:
                                // Keys that are not shortcuts go to the editor, for example for
                                // the selected object.
                                visualObjectEditor.ProcessKey(e.Key, e.KeyboardDevice.Modifiers);
                                break;
                        }
                    }
                }
            }
        }

        private void Window_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            if (stateManager == null)
            {
                return;
            }

            visualObjectEditor.ProcessMouseWheel(e);
        }

        /// <summary>
        /// Ends the session with an action. Canceling the save or print dialog returns early
        /// without Hide, which leaves the session open and the task pending. Any exception disposes
        /// the partly built image, hides the windows and faults the task.
        /// </summary>
        private unsafe void PerformAction(ScreenshotEditingAction action)
        {
            SharedMemoryRawImage? image = null;
            string? savingFilePath = null;

            logger.LogInformation("Screenshot editing action: {action}", action);

            try
            {
                if (action == ScreenshotEditingAction.SaveToFile)
                {
                    savingFilePath = screenshotSaveFileDialog.Show(baseFileName);
                    if (savingFilePath is null)
                    {
                        return;
                    }
                }

                PrintDialogService? printDialogService = null;
                if (action == ScreenshotEditingAction.Print)
                {
                    printDialogService = new PrintDialogService(loggerFactory.CreateLogger<PrintDialogService>());
                    var printResult = printDialogService.Show(overlayWindowManager.GetSelectedContext()!.OverlayWindow);
                    if (!printResult)
                    {
                        // User has cancelled.
                        logger.LogInformation("Print canceled");
                        return;
                    }
                }

                // Editor settings and the selected tool are saved for every action that gets this
                // far, Close included.
                visualObjectEditor.SaveSettings();
                visualObjectEditor.SaveSelectedTool();

                // Close produces a result with a null image and a null path.
                if (action != ScreenshotEditingAction.Close)
                {
                    var context = overlayWindowManager.GetSelectedContext()!;
                    // The area is relative to the selected monitor, so it can be used directly as
                    // a crop rectangle on that monitor's render.
                    var screenRelativeAreaSelected = areaSelectionManager.GetAreaInRelativeScreenCoordinates();

                    // Hiding selection hints by switching to Selected state.
                    stateManager.SetState(OverlayWindowState.Selected);

                    var monitorRect = context.Monitor.GetRectangle();
                    var dpi = context.Monitor.GetDpi();

                    // The whole overlay canvas (screenshot plus drawn objects) is rendered at
                    // monitor pixel size and DPI. It is then cropped; for example, an area at
                    // 100,50 sized 400x300 yields a 400x300 image.
                    var screen = new System.Windows.Media.Imaging.RenderTargetBitmap(monitorRect.Width, monitorRect.Height, dpi, dpi, System.Windows.Media.PixelFormats.Pbgra32);
                    screen.Render(context.OverlayWindow.DrawingCanvas);

                    var croppedImage = new System.Windows.Media.Imaging.CroppedBitmap(screen, new System.Windows.Int32Rect(screenRelativeAreaSelected.X, screenRelativeAreaSelected.Y, screenRelativeAreaSelected.Width, screenRelativeAreaSelected.Height));

                    image = new SharedMemoryRawImage(new ImageFormat(screenRelativeAreaSelected.Size, PixelFormat.BGRA));
                    // fixed pins the shared-memory buffer while WPF writes to it. Int32Rect.Empty
                    // copies the whole cropped bitmap, with a buffer size of stride times height.
                    fixed (byte* buffer = image.Data[0].Span)
                    {
                        croppedImage.CopyPixels(System.Windows.Int32Rect.Empty, new IntPtr(buffer), image.Stride[0] * image.Format.Height, image.Stride[0]);
                    }

                    if (printDialogService is not null)
                    {
                        // Printing uses the printer and ticket chosen in the dialog shown earlier.
                        new BitmapPrintService().Print(image.ToBitmapSource(), printDialogService.PrinterName, printDialogService.PrintTicket);
                    }

                    // Saved so that a later session with UseLastSelectionArea can restore this
                    // area.
                    lastSelectionAreaStore.Save(areaSelectionManager);
                }

                // Windows are torn down before the task completes, so code awaiting Show runs
                // after the session has closed.
                Hide();

                // The result takes over the image; disposing the result disposes it.
                resultTaskSource.TrySetResult(new ScreenshotEditingResult(action, image, savingFilePath));
            }
            catch (Exception ex)
            {
                // No result owns the image on failure, so it is released here.
                image?.Dispose();

                Hide();

                resultTaskSource.TrySetException(ex);
            }
        }

        /// <summary>
        /// Positions the three panels around the selected area on one monitor and shows them. The
        /// placer works in overlay coordinates, and PointToScreen converts its rectangles to screen
        /// positions.
        /// </summary>
        private void ShowPanels(OverlayContext overlayContext)
        {
            var overlayWindow = overlayContext.OverlayWindow;
            var overlayWindowVM = overlayContext.OverlayWindowVM;
            var drawingWindow = overlayContext.DrawingWindow;
            var actionWindow = overlayContext.ActionWindow;
            var aiWindow = overlayContext.AiWindow;

            // Measuring window sizes.
            var drawingWindowSize = new System.Windows.Size(drawingWindow.ActualWidth, drawingWindow.ActualHeight);
            var actionWindowSize = new System.Windows.Size(actionWindow.ActualWidth, actionWindow.ActualHeight);
            var aiWindowSize = new System.Windows.Size(aiWindow.ActualWidth, aiWindow.ActualHeight);

            var selectedArea = areaSelectionManager.Area;
            // Overlay client area from its origin; it is passed to the placer together with the
            // selected area.
            var parentWindowScreenRect = new System.Windows.Rect(0, 0, overlayWindow.ActualWidth, overlayWindow.ActualHeight);

            // Determining on-screen positions.
            new ScreenshotEditingPanelPlacer().CalculatePanelRects(
                drawingWindowSize,
                actionWindowSize,
                aiWindowSize,
                selectedArea,
                parentWindowScreenRect,
                out var drawingWindowRect,
                out var actionWindowRect,
                out var aiWindowRect);

            var drawingWindowPositionOnScreen = overlayWindow.PointToScreen(drawingWindowRect.Location);
            var actionWindowPositionOnScreen = overlayWindow.PointToScreen(actionWindowRect.Location);
            var aiWindowPositionOnScreen = overlayWindow.PointToScreen(aiWindowRect.Location);

            // True only if all three panels were already shown before this call.
            var wasVisible = drawingWindow.IsShown && actionWindow.IsShown && aiWindow.IsShown;

            drawingWindow.SetPosition(drawingWindowPositionOnScreen);
            actionWindow.SetPosition(actionWindowPositionOnScreen);
            aiWindow.SetPosition(aiWindowPositionOnScreen);
            drawingWindow.ShowWindow();
            actionWindow.ShowWindow();
            aiWindow.ShowWindow();

            if (!selectedToolRestored)
            {
                visualObjectEditor.RestoreSelectedTool();
                selectedToolRestored = true;
            }

            if (!wasVisible) // Don't do it on every property change.
            {
                overlayWindow.Activate();
            }
        }

        private void HidePanels()
        {
            // Panels are hidden on every monitor, so panels left on a previously selected monitor
            // disappear too.
            foreach (var context in overlayWindowManager.Contexts)
            {
                var drawingWindow = context.DrawingWindow;
                var actionWindow = context.ActionWindow;
                var aiWindow = context.AiWindow;

                drawingWindow.HideWindow();
                actionWindow.HideWindow();
                aiWindow.HideWindow();
            }
        }

        private void CreateSelectionHintObjects()
        {
            // Each overlay's hint is given the shared show state together with its view model.
            overlayWindowManager.CreateSelectionHints(vm => new SelectionHintObjectVM(vm, "Icon.Screenshot", screenshotEditorShowState));
        }

        /// <summary>
        /// Builds the context for one monitor. All windows send keys and wheel events to the shared
        /// handlers, but only the overlay handles right-clicks. The overlay view model shows the
        /// captured image.
        /// </summary>
        private OverlayContext CreateOverlayContext(
            MonitorInfo monitor, SharedMemoryRawImage image,
            ScreenshotEditingActionWindowVM actionWindowVM, ScreenshotEditingAiWindowVM aiWindowVM)
        {
            var window = new OverlayWindow(createForVideo: false);
            window.PreviewKeyDown += Window_PreviewKeyDown;
            window.PreviewMouseWheel += Window_PreviewMouseWheel;
            window.PreviewMouseRightButtonDown += OverlayWindow_PreviewMouseRightButtonDown;

            var overlayWindowVM = new OverlayWindowVM(stateManager, areaSelectionManager, window,
                monitor.GetScaleFactor(), new System.Windows.Size(), image.ToBitmapSource());

            var drawingWindow = new ScreenshotEditingDrawingWindow();
            drawingWindow.PreviewKeyDown += Window_PreviewKeyDown;
            drawingWindow.PreviewMouseWheel += Window_PreviewMouseWheel;
            drawingWindow.DataContext = drawingWindowVM;

            var actionWindow = new ScreenshotEditingActionWindow();
            actionWindow.PreviewKeyDown += Window_PreviewKeyDown;
            actionWindow.PreviewMouseWheel += Window_PreviewMouseWheel;
            actionWindow.DataContext = actionWindowVM;

            var aiWindow = new ScreenshotEditingAiWindow();
            aiWindow.PreviewKeyDown += Window_PreviewKeyDown;
            aiWindow.PreviewMouseWheel += Window_PreviewMouseWheel;
            aiWindow.DataContext = aiWindowVM;

            return new OverlayContext(monitor, window, overlayWindowVM, image, drawingWindow, actionWindow, aiWindow);
        }

        /// <summary>
        /// Holds one monitor's capture image and panel windows; disposing it force-closes the
        /// panels and disposes the image before the base cleanup.
        /// </summary>
        private sealed class OverlayContext : OverlayWindowContext
        {
            public SharedMemoryRawImage Image { get; }
            public ScreenshotEditingDrawingWindow DrawingWindow { get; }
            public ScreenshotEditingActionWindow ActionWindow { get; }
            public ScreenshotEditingAiWindow AiWindow { get; }

            public OverlayContext(
                MonitorInfo monitor, OverlayWindow overlayWindow, OverlayWindowVM overlayWindowVM,
                SharedMemoryRawImage image,
                ScreenshotEditingDrawingWindow drawingWindow, ScreenshotEditingActionWindow actionWindow,
                ScreenshotEditingAiWindow aiWindow)
                : base(monitor, overlayWindow, overlayWindowVM)
            {
                // Null arguments are rejected so that Dispose can call these members without
                // checks.
                Image = image ?? throw new ArgumentNullException(nameof(image));
                DrawingWindow = drawingWindow ?? throw new ArgumentNullException(nameof(drawingWindow));
                ActionWindow = actionWindow ?? throw new ArgumentNullException(nameof(actionWindow));
                AiWindow = aiWindow ?? throw new ArgumentNullException(nameof(aiWindow));
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    DrawingWindow.ForceClose();
                    ActionWindow.ForceClose();
                    AiWindow.ForceClose();

                    Image.Dispose();
                }

                base.Dispose(disposing);
            }
        }
    }
}
