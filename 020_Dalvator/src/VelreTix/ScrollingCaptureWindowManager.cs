/*
 * Runs an interactive scrolling-capture session across all monitors. Show builds one overlay
 * context per monitor, lets the user pick an area and returns a task that completes with the
 * chosen action and, unless the action is Close, a copy of the captured image. State changes reach
 * StateManager_StateChanged; entering Scrolling starts a capture engine, a throttled preview
 * renderer and an auto-scroller whose mouse reports show or hide hint messages. Keyboard shortcuts
 * and the action window both lead to ActionWindowVM_ActionSelected, which stops capture, copies
 * the image, calls Hide and completes the task. Engine and auto-scroller events may arrive off the
 * UI thread, so handlers check the volatile IsClosing flag and marshal work through the
 * dispatcher.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using AudioVideoCore;
using Common;
using Microsoft.Extensions.Logging;
using VelreTix.Properties;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Gdi;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace VelreTix;

/// <summary>
/// One instance can run successive sessions: Show resets IsClosing and rebuilds the per-session
/// fields, and Hide disposes them and nulls them again.
/// </summary>
public class ScrollingCaptureWindowManager
{
	private readonly ScrollingCapturePanelPlacer panelPlacer;
	private readonly SettingsManager settingsManager;
	private readonly Settings settings;
	private readonly Dispatcher dispatcher;
	private readonly SkrChildApp.VideoModuleAppProxy videoModule;
	private readonly ScreenshotSaveFileDialog screenshotSaveFileDialog;
	private readonly ILoggerFactory loggerFactory;
	private readonly ILogger logger;
	/// <summary>
	/// These null! fields are valid only between Show and Hide. Handlers that use them depend on
	/// the IsClosing check, because Hide sets the flag before it clears the fields.
	/// </summary>
	private string baseFileName = null!;
	private OverlayWindowStateManager stateManager = null!;
	private AreaSelectionManager areaSelectionManager = null!;
	private OverlayWindowManager<OverlayContext> overlayWindowManager = null!;
	private TaskCompletionSource<ScreenshotEditingResult> resultTaskSource = null!;
	/// <summary>
	/// These stay null until StartCapture runs for the Scrolling state, and Hide or StopCapture
	/// sets them back to null. That is why later code reaches them through ?. or !.
	/// </summary>
	private ScrollingCaptureEngine? engine;
	private ScrollingCapturePreviewBuilder? previewBuilder;
	private ActionRateLimiter? previewRenderLimiter;
	private ScrollingCaptureAutoScroller? autoScroller;
	/// <summary>
	/// These count consecutive auto-scroller reports, and a report on one side resets the other
	/// count to zero. For example, three inside reports in a row give 1, 2, 3, and auto-scroll
	/// injection is blocked for the first two.
	/// </summary>
	private int mouseInsideCaptureAreaReportCount;
	private int mouseOutsideCaptureAreaReportCount;

	// Minimum interval between preview frame renders.
	private static readonly TimeSpan MinPreviewRenderInterval = TimeSpan.FromMilliseconds(100);

	/// <summary>
	/// This field is accessed only through Volatile in IsClosing, because handlers marked AnyThread
	/// read it from threads other than the dispatcher's.
	/// </summary>
	private bool _isClosing;

	/// <summary>
	/// Indicates whether the manager is currently closing. <see langword="true"/> if the manager is in the process of closing; otherwise, <see langword="false"/>.
	/// </summary>
	/// <remarks>When this property is set to value <see langword="true"/>, the manager will not process any new requests and will not launch any operations.</remarks>
	private bool IsClosing
	{
		get => Volatile.Read(ref _isClosing);
		set => Volatile.Write(ref _isClosing, value);
	}

	public ScrollingCaptureWindowManager(
		SettingsManager settingsManager,
		Dispatcher dispatcher,
		SkrChildApp.VideoModuleAppProxy videoModule,
		ScreenshotSaveFileDialog screenshotSaveFileDialog,
		ILoggerFactory loggerFactory)
	{
		this.settingsManager = settingsManager;
		settings = settingsManager.Settings;
		this.dispatcher = dispatcher;
		this.videoModule = videoModule;
		this.screenshotSaveFileDialog = screenshotSaveFileDialog;
		this.loggerFactory = loggerFactory;
		logger = loggerFactory.CreateLogger<ScrollingCaptureWindowManager>();

		// The placer is built once per manager and keeps its argument for every session. The value
		// is 100 or 25, depending on whether WindowCaptureExclusion reports that windows can be
		// hidden from capture.
		panelPlacer = new ScrollingCapturePanelPlacer(
			WindowCaptureExclusion.CanHideWindowsFromCapture() ? 100 : 25);
	}

	public async Task<ScreenshotEditingResult> Show(string baseFileName)
	{
		// This must be false before any handler fires in this session. Otherwise the flag left by
		// the previous Hide would make every handler return early.
		IsClosing = false;
		this.baseFileName = baseFileName;

		// Start on the monitor of the foreground window.
		HMONITOR primaryHandle = PInvoke.MonitorFromWindow(PInvoke.GetForegroundWindow(),
			MONITOR_FROM_FLAGS.MONITOR_DEFAULTTOPRIMARY);
		MonitorInfo primaryMonitor = new((nint)primaryHandle);

		// Initialize state manager
		stateManager = new OverlayWindowStateManager();
		// The handler is attached before the overlays are created, so selection changes made
		// during setup, including RestoreLastSelectionArea, already reach
		// StateManager_StateChanged.
		stateManager.StateChanged += StateManager_StateChanged;

		// Initialize area selection manager.
		areaSelectionManager = new AreaSelectionManager();

		// Create overlay windows for all monitors
		overlayWindowManager = new OverlayWindowManager<OverlayContext>(areaSelectionManager, CreateOverlayContext);
		// Both managers must exist by this point, because the CreateOverlayContext factory passes
		// them into each context's view models.
		overlayWindowManager.ShowAll();

		// Show modeless windows and layout them
		foreach (OverlayContext context in overlayWindowManager.Contexts)
		{
			// Owning the panels ties them to their monitor's overlay window. Forcing layout on the
			// start, action and preview windows gives real ActualWidth and ActualHeight values,
			// which panel placement reads before these windows are ever shown.
			context.StartWindow.Owner = context.OverlayWindow;
			context.ActionWindow.Owner = context.OverlayWindow;
			context.PreviewWindow.Owner = context.OverlayWindow;
			context.MessageWindow.Owner = context.OverlayWindow;
			context.StartWindow.EnsureLayoutUpdated();
			context.ActionWindow.EnsureLayoutUpdated();
			context.PreviewWindow.EnsureLayoutUpdated();
		}

		// Each overlay gets a scrolling-capture hint icon placed at the current mouse position
		// relative to that overlay.
		CreateSelectionHintObjects();

		// Activate the overlay window on the starting monitor
		overlayWindowManager.GetContextForMonitor(primaryMonitor.MonitorName).OverlayWindow.Activate();
		// This runs after the starting overlay is activated, and it may then activate a different
		// monitor's overlay that contains the saved area.
		if (settings.UseLastSelectionArea)
		{
			RestoreLastSelectionArea();
		}

		// Only two places complete this task: TrySetResult in ActionWindowVM_ActionSelected and
		// TrySetException in StartCapture. The Try forms ignore a second completion.
		resultTaskSource = new TaskCompletionSource<ScreenshotEditingResult>();
		return await resultTaskSource.Task;
	}

	public void Hide()
	{
		// The flag is raised before anything is torn down, so events that arrive during teardown,
		// even on other threads, return before they touch fields that are about to be nulled.
		IsClosing = true;
		StopCapture();

		// Every step tolerates a second call or a call before Show, because each field is checked
		// or accessed with ?. before use and then set to null. StartCapture's catch may call Hide
		// after it has already run.
		overlayWindowManager?.Dispose();
		overlayWindowManager = null!;

		if (engine is not null)
		{
			// Detaching the handlers before Dispose keeps late engine events from reaching this
			// manager.
			engine.ReachedMaxHeight -= Engine_ReachedMaxHeight;
			engine.Image.Updated -= Image_Updated;
			engine.Dispose();
			engine = null;
		}

		previewBuilder?.Dispose();
		previewBuilder = null;
		previewRenderLimiter?.Dispose();
		previewRenderLimiter = null;

		if (stateManager is not null)
		{
			stateManager.StateChanged -= StateManager_StateChanged;
			stateManager = null!;
		}

		areaSelectionManager = null!;
	}

	/// <summary>
	/// This handler is async void because it awaits StartCapture, and StartCapture catches its own
	/// exceptions and routes them into the result task. Selecting, moving and resizing hide the
	/// start panels, and Selected shows the start panel only on the overlay that owns the area.
	/// </summary>
	private async void StateManager_StateChanged(object? sender, EventArgs e)
	{
		if (IsClosing)
			return;

		switch (stateManager.State)
		{
		case OverlayWindowState.Selecting:
		case OverlayWindowState.MovingFrame:
		case OverlayWindowState.ResizingFrame:
			HideStartPanel();
			break;

		case OverlayWindowState.Scrolling:
			await StartCapture();
			break;

		case OverlayWindowState.Selected:
			if (!areaSelectionManager.HasArea)
				break;
			ShowStartPanel(overlayWindowManager.GetContext(areaSelectionManager.Owner!));
			break;

		case OverlayWindowState.Canceled:
			// Cancel uses the same Close path as Escape, so teardown and completion of the task
			// are the same in both cases.
			ActionWindowVM_ActionSelected(sender, new ScreenshotEditingActionSelectedEventArgs(ScreenshotEditingAction.Close));
			break;
		}
	}

	private void OverlayWindow_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
	{
		if (IsClosing)
			return;

		// Until some overlay holds a selection this is null, and the right-click passes through
		// unhandled. The whole-screen selection happens only in the Idle state.
		OverlayWindowVM? overlayWindowVM = overlayWindowManager.GetSelectedContext()?.OverlayWindowVM;
		if (overlayWindowVM is not null && stateManager.State == OverlayWindowState.Idle)
		{
			// Select entire screen.
			stateManager.SetState(OverlayWindowState.Selecting, overlayWindowVM);
			areaSelectionManager.Clear();
			stateManager.SetState(OverlayWindowState.Selected);
			HideStartPanel();

			e.Handled = true;
		}
	}

	private void ActionWindowVM_ActionSelected(object? sender, ScreenshotEditingActionSelectedEventArgs e)
	{
		if (IsClosing)
			return;

		// The copy is declared outside try so the catch can dispose it if anything after the copy
		// throws.
		RawImage? result = null;
		string? saveFilePath = null;
		logger.LogInformation("Scrolling capture action: {action}", e.Action);
		try
		{
			StopCapture();

			if (e.Action == ScreenshotEditingAction.SaveToFile)
			{
				saveFilePath = screenshotSaveFileDialog.Show(baseFileName);
				// If the save dialog is cancelled, the method returns without hiding the windows
				// or completing the task.
				if (saveFilePath is null)
					return;
			}

			// The image is copied before Hide because Hide disposes the engine that owns it. For
			// example, an 800x5000 capture becomes a new 800x5000 Bgra32 buffer. Close skips this
			// copy, so Escape in the Idle state never dereferences a null engine.
			if (e.Action != ScreenshotEditingAction.Close)
			{
				// Take ownership of resulting image before hiding the window.
				result = new UnmanagedRawImage(new ImageFormat(engine!.Image.Width, engine.Image.Height, PixelFormat.Bgra32));
				engine.Image.CopyTo(result);

				SaveLastSelectionArea(overlayWindowManager.GetSelectedContext()!.OverlayWindowVM);
			}

			// Hide runs before TrySetResult, so the overlays are gone before any continuation of
			// Show's task runs, even one that runs synchronously.
			Hide();
			resultTaskSource.TrySetResult(new ScreenshotEditingResult(e.Action, result, saveFilePath));
		}
		catch
		{
			// When the call succeeds, ownership of the copy passes to ScreenshotEditingResult.
			// When it fails, the copy is freed and the exception is rethrown.
			result?.Dispose();
			throw;
		}
	}

	/// <summary>
	/// Every overlay and panel window sends its key presses here, so the shortcuts work in
	/// whichever window has focus.
	/// </summary>
	private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
	{
		if (IsClosing)
			return;

		// While a combo box list is open, its keys stay with the list, so Escape or Enter act on
		// the list rather than on the session.
		if (e.Source is ComboBox { IsDropDownOpen: true })
			return;

		OverlayWindowVM? overlayWindowVM = overlayWindowManager.GetSelectedContext()?.OverlayWindowVM;

		switch (e.Key)
		{
		case Key.Escape when e.KeyboardDevice.Modifiers == ModifierKeys.None:
			ActionWindowVM_ActionSelected(sender, new ScreenshotEditingActionSelectedEventArgs(ScreenshotEditingAction.Close));
			return;

		case Key.A when e.KeyboardDevice.Modifiers == ModifierKeys.Control:
			// When no overlay holds a selection yet, Ctrl+A falls back to the overlay that raised
			// the event. The key is marked handled even when the state is not Idle and nothing
			// happens.
			overlayWindowVM ??= (sender as OverlayWindow)?.DataContext as OverlayWindowVM;
			if (overlayWindowVM is not null && stateManager.State == OverlayWindowState.Idle)
			{
				overlayWindowVM.SelectAllScreenCommand.ExecuteIfCan();
			}
			e.Handled = true;
			return;
		}

		if (overlayWindowVM is null)
			return;

		// The overlay view model gets the first chance at the key, and if it reports the key as
		// consumed, the shortcuts below are skipped.
		if (overlayWindowVM.ProcessKey(e.Key, e.KeyboardDevice.Modifiers))
			return;

		// Not yet in the Scrolling state.
		if (stateManager.State == OverlayWindowState.Idle &&
			e.Key == Key.Return && e.KeyboardDevice.Modifiers == ModifierKeys.None)
		{
			// Only the state changes here. StateManager_StateChanged sees Scrolling and calls
			// StartCapture.
			stateManager.SetState(OverlayWindowState.Scrolling, overlayWindowVM);
		}
		// Already in the Scrolling state.
		else if (stateManager.State == OverlayWindowState.Scrolling)
		{
			switch (e.Key)
			{
			// Save to cloud.
			case Key.Return when e.KeyboardDevice.Modifiers == ModifierKeys.None:
				ActionWindowVM_ActionSelected(sender, new ScreenshotEditingActionSelectedEventArgs(ScreenshotEditingAction.UploadToCloud));
				break;

			// Save to clipboard.
			case Key.C when e.KeyboardDevice.Modifiers == ModifierKeys.Control:
			case Key.Insert when e.KeyboardDevice.Modifiers == ModifierKeys.Control:
				ActionWindowVM_ActionSelected(sender, new ScreenshotEditingActionSelectedEventArgs(ScreenshotEditingAction.CopyToClipboard));
				break;

			// Save to file.
			case Key.S when e.KeyboardDevice.Modifiers == ModifierKeys.Control:
				ActionWindowVM_ActionSelected(sender, new ScreenshotEditingActionSelectedEventArgs(ScreenshotEditingAction.SaveToFile));
				break;
			}
		}
	}

	/// <summary>
	/// This runs on the auto-scroller's thread, and its body runs on the dispatcher. After three
	/// consecutive outside reports the hint is shown once, because the check is == 3 and a fourth
	/// report does not repeat it. A mouse over the action panel resets both counts and hides the
	/// hint.
	/// </summary>
	[AnyThread]
	private void AutoScroller_MousePositionReport(object? sender, MousePositionReportEventArgs e) =>
		dispatcher.InvokeIfRequired(() =>
		{
			if (IsClosing)
				return;

			if (e.IsMouseInsideCaptureArea)
			{
				mouseInsideCaptureAreaReportCount++;
				mouseOutsideCaptureAreaReportCount = 0;
				HideMessagePanel();

				if (mouseInsideCaptureAreaReportCount < 3)
				{
					// Protect against accidental auto-scrolling after dragging and holding mouse button.
					e.CanInject = false;
				}
			}
			else
			{
				if (IsMouseOverActionPanel())
				{
					mouseInsideCaptureAreaReportCount = 0;
					mouseOutsideCaptureAreaReportCount = 0;
					HideMessagePanel();
					return;
				}

				mouseInsideCaptureAreaReportCount = 0;
				mouseOutsideCaptureAreaReportCount++;

				if (mouseOutsideCaptureAreaReportCount == 3)
				{
					ShowMessagePanel(Resources.ScrollingCapture_Message_AutoScrollHint);
				}
			}
		});

	/// <summary>
	/// StopCapture runs right away on the caller's thread. IsClosing is checked again inside the
	/// dispatched call, because Hide may run before that call executes.
	/// </summary>
	[AnyThread]
	private void Engine_ReachedMaxHeight(object? sender, EventArgs e)
	{
		if (IsClosing)
			return;

		StopCapture();

		// Always try to dispatch to the main thread.
		dispatcher.InvokeIfRequired(() =>
		{
			if (IsClosing)
				return;

			ShowMessagePanel(Resources.ScrollingCapture_Message_ReachedMaxHeight);
		});
	}

	/// <summary>
	/// This may run on an engine thread. It marks the preview as changed from the modified row
	/// down, then asks the limiter for a render, which it runs no more often than
	/// MinPreviewRenderInterval allows.
	/// </summary>
	[AnyThread]
	private void Image_Updated(object? sender, ScrollingCaptureImageUpdatedEventArgs e)
	{
		if (IsClosing)
			return;

		previewBuilder?.OnSourceUpdated(e.ModifiedFromRow);
		previewRenderLimiter?.Run();
	}

	private OverlayContext CreateOverlayContext(MonitorInfo monitor)
	{
		// The overlay starts off-screen at 1x1 and has its key and right-click handlers attached.
		// Its view model limits selections to 192x192 or larger.
		OverlayWindow overlayWindow = new(enableMapMode: true)
		{
			Width = 1, Height = 1, // Dummy size to triger total resize latter
			Left = 1000000,
		};
		overlayWindow.PreviewKeyDown += Window_PreviewKeyDown;
		overlayWindow.PreviewMouseRightButtonDown += OverlayWindow_PreviewMouseRightButtonDown;

		OverlayWindowVM overlayWindowVM = new(
			stateManager, areaSelectionManager, overlayWindow, monitor.GetScaleFactor(), minSize: new Size(192, 192));

		ScrollingCaptureStartWindow startWindow = new();
		startWindow.PreviewKeyDown += Window_PreviewKeyDown;
		startWindow.DataContext = new ScrollingCaptureStartWindowVM(stateManager);

		ScrollingCaptureActionWindow actionWindow = new();
		actionWindow.PreviewKeyDown += Window_PreviewKeyDown;
		ScreenshotEditingActionWindowVM actionWindowVM = new();
		// Only the action window's view model raises ActionSelected. The start window changes the
		// state directly through stateManager.
		actionWindowVM.ActionSelected += ActionWindowVM_ActionSelected;
		actionWindow.DataContext = actionWindowVM;

		ScrollingCapturePreviewWindow previewWindow = new();
		previewWindow.PreviewKeyDown += Window_PreviewKeyDown;
		previewWindow.DataContext = new ScrollingCapturePreviewWindowVM(
			loggerFactory.CreateLogger<ScrollingCapturePreviewWindowVM>());

		ScrollingCaptureMessageWindow messageWindow = new();
		messageWindow.PreviewKeyDown += Window_PreviewKeyDown;

		return new OverlayContext(monitor, overlayWindow, overlayWindowVM,
			startWindow, actionWindow, previewWindow, messageWindow);
	}

	/// <summary>
	/// Any exception here tears down the session and faults Show's task, so it never escapes the
	/// async void caller.
	/// </summary>
	private async Task StartCapture()
	{
		try
		{
			// Find selected window.
			OverlayContext? overlayContext = overlayWindowManager.GetSelectedContext();
			if (overlayContext is null)
				return; // Should not happen.

			// Hide all windows except selected.
			overlayWindowManager.HideAllExceptSelected();

			// Hide the start window.
			HideStartPanel();

			// Calculate absolute position for action window.
			Size panelSize = new(overlayContext.ActionWindow.ActualWidth,
				overlayContext.ActionWindow.ActualHeight);
			// Only the panel rectangle is used here, so an aspect ratio of 1 is passed.
			// RenderPreview later passes the image's real ratio when it needs the preview
			// rectangle.
			panelPlacer.CalculatePanelRects(
				panelSize, 1, out Rect panelRect, out _);
			overlayContext.ActionWindow.SetPosition(
				overlayContext.OverlayWindow.PointToScreen(panelRect.Location));

			// Start the capture engine.
			Rectangle captureArea = overlayContext.OverlayWindowVM.GetSelectedAreaInRelativeScreenCoordinates();
			// Both handlers are attached before Start, so no update or max-height event from the
			// engine is missed.
			engine = new ScrollingCaptureEngine(videoModule, captureArea, overlayContext.Monitor.MonitorName,
				loggerFactory);
			engine.ReachedMaxHeight += Engine_ReachedMaxHeight;
			engine.Image.Updated += Image_Updated;

			// Start the preview.
			previewBuilder = new ScrollingCapturePreviewBuilder(engine.Image);
			// Renders are queued on the dispatcher at Background priority, at most once per
			// MinPreviewRenderInterval.
			previewRenderLimiter = new ActionRateLimiter(dispatcher, MinPreviewRenderInterval, RenderPreview,
				DispatcherPriority.Background, true);

			await engine.Start();
			if (IsClosing)
				return; // Might be closed while waiting for engine to start.
			// The action window appears only after the engine has started. The overlay is then
			// activated again so it keeps keyboard focus.
			overlayContext.ActionWindow.Show();
			overlayContext.OverlayWindow.Activate();

			// Reset auto-scroll-related state variables.
			mouseInsideCaptureAreaReportCount = 0;
			// The counters are reset so the first three inside reports of this capture again block
			// injection.
			mouseOutsideCaptureAreaReportCount = 0;

			// Start the auto scroller to periodically check if the mouse is inside the capture area.
			autoScroller = new ScrollingCaptureAutoScroller(overlayContext.Monitor.MonitorName, captureArea,
				loggerFactory);
			autoScroller.MousePositionReport += AutoScroller_MousePositionReport;
			autoScroller.Start();
		}
		catch (Exception e)
		{
			Hide();
			resultTaskSource.TrySetException(e);
		}
	}

	/// <summary>
	/// Calling this again does nothing, because the auto-scroller is nulled after disposal. The
	/// engine is stopped but not disposed, so ActionWindowVM_ActionSelected can still copy its
	/// image.
	/// </summary>
	[AnyThread]
	private void StopCapture()
	{
		if (autoScroller is not null)
		{
			autoScroller.MousePositionReport -= AutoScroller_MousePositionReport;
			autoScroller.Dispose();
			autoScroller = null;
		}
		engine?.Stop();
	}

	/// <summary>
	/// Returns true only after a render. It returns false while closing, before the first captured
	/// row or when no overlay is selected. engine! relies on the limiter existing only while an
	/// engine does.
	/// </summary>
	private bool RenderPreview()
	{
		if (IsClosing)
			return false;
		if (engine!.Image.Height == 0)
			return false;

		OverlayContext? overlayContext = overlayWindowManager.GetSelectedContext();
		if (overlayContext is null)
			return false; // Should not happen.

		// Calculate preview rect.
		Size panelSize = new(overlayContext.ActionWindow.ActualWidth,
			overlayContext.ActionWindow.ActualHeight);
		panelPlacer.CalculatePanelRects(
			panelSize, engine.Image.AspectRatio, out _, out Rect previewRect);

		// Render preview and update layout.
		ScrollingCapturePreviewWindow previewWindow = overlayContext.PreviewWindow;
		ScrollingCapturePreviewWindowVM vm = (ScrollingCapturePreviewWindowVM)previewWindow.DataContext;
		vm.RenderPreview(previewBuilder!, previewRect.Size, overlayContext.Monitor.GetScaleFactor());
		previewWindow.Width = previewRect.Width;
		previewWindow.Height = previewRect.Height;
		previewWindow.SetPosition(overlayContext.OverlayWindow.PointToScreen(previewRect.Location));
		// The first render shows the preview, and the overlay is activated again because Show
		// activates the newly shown window by default.
		if (!previewWindow.IsVisible)
		{
			previewWindow.Show();
			overlayContext.OverlayWindow.Activate();
		}
		return true;
	}

	private void ShowStartPanel(OverlayContext overlayContext)
	{
		// Calculate relative position for start window.
		Size panelSize = new(overlayContext.StartWindow.ActualWidth,
			overlayContext.StartWindow.ActualHeight);
		Rect overlayRect = new(0, 0, overlayContext.OverlayWindow.ActualWidth,
			overlayContext.OverlayWindow.ActualHeight);
		// CalculatePanelRects takes no selection area, so this call must come first. The
		// rectangles computed here, and later in StartCapture and RenderPreview, follow the
		// placement it derives from the current area and overlay bounds.
		panelPlacer.CalculatePanelPlacements(panelSize, areaSelectionManager.Area, overlayRect);

		// Display panel.
		panelPlacer.CalculatePanelRects(
			panelSize, 1, out Rect panelRect, out _);
		overlayContext.StartWindow.SetPosition(
			overlayContext.OverlayWindow.PointToScreen(panelRect.Location));
		overlayContext.StartWindow.Show();
		overlayContext.OverlayWindow.Activate();
	}

	private void HideStartPanel()
	{
		// All monitors are checked because the start panel may be showing on whichever overlay
		// last held the selection.
		foreach (OverlayContext context in overlayWindowManager.Contexts)
		{
			if (context.StartWindow.IsVisible)
				context.StartWindow.Hide();
		}
	}

	private void ShowMessagePanel(string message)
	{
		OverlayContext? overlayContext = overlayWindowManager.GetSelectedContext();
		if (overlayContext is null)
			return; // Should not happen.

		ScrollingCaptureMessageWindow window = overlayContext.MessageWindow;
		if (window.IsVisible)
			window.Hide(); // Reinitialize size after message changed.

		window.SetMessage(message);
		// The message window is laid out only here, after its text is set, so its size matches the
		// new message.
		window.EnsureLayoutUpdated();

		// Calculate relative position for message window.
		Size panelSize = new(window.ActualWidth, window.ActualHeight);
		Rect overlayRect = new(0, 0, overlayContext.OverlayWindow.ActualWidth,
			overlayContext.OverlayWindow.ActualHeight);
		panelPlacer.CalculateMessagePanelRect(panelSize, areaSelectionManager.Area, overlayRect,
			out Rect panelRect);

		// Display panel.
		window.SetPosition(overlayContext.OverlayWindow.PointToScreen(panelRect.Location));
		window.Show();
		overlayContext.OverlayWindow.Activate();
	}

	private void HideMessagePanel()
	{
		OverlayContext? overlayContext = overlayWindowManager.GetSelectedContext();
		if (overlayContext is null)
			return; // Should not happen.

		if (overlayContext.MessageWindow.IsVisible)
			overlayContext.MessageWindow.Hide();
	}

	private bool IsMouseOverActionPanel()
	{
		// Find the action window of the selected overlay.
		ScrollingCaptureActionWindow? actionWindow = overlayWindowManager.GetSelectedContext()?.ActionWindow;
		if (actionWindow is null)
			return false; // Should not happen.

		// The overlay window doesn't accept mouse events, so we need to use "real" mouse position.
		if (!PInvoke.GetCursorPos(out System.Drawing.Point mousePoint))
			return false;
		// Any failure here, such as no cursor position or no window under the cursor, counts as
		// the mouse not being over the panel.
		HWND hWnd = PInvoke.WindowFromPoint(mousePoint);
		if (hWnd.IsNull)
			return false;

		// Check whether the window under the mouse is the action window.
		return hWnd == new WindowInteropHelper(actionWindow).Handle;
	}

	private void SaveLastSelectionArea(OverlayWindowVM overlayWindowVM)
	{
		Rectangle overlaySelectedArea = overlayWindowVM.GetSelectedAreaInScreenCoordinates();
		// Settings are written only when the area actually changed, and the area is stored in
		// absolute screen coordinates.
		if (settings.ScreenshotLastSelectionArea != overlaySelectedArea)
		{
			settings.ScreenshotLastSelectionArea = overlaySelectedArea;
			settingsManager.SaveSettings();
		}
	}

	private void RestoreLastSelectionArea()
	{
		Rectangle lastSelectionArea = settings.ScreenshotLastSelectionArea;
		// An empty or negative saved area means there is nothing to restore.
		if (lastSelectionArea.Width <= 0 || lastSelectionArea.Height <= 0)
			return;

		OverlayWindow? overlayWindow = null;
		// The first monitor that fully contains the saved area wins. An area that spans two
		// monitors, or whose monitor is gone, is not restored.
		foreach (OverlayContext context in overlayWindowManager.Contexts)
		{
			Rectangle monitorRect = context.Monitor.GetRectangle();
			if (!monitorRect.Contains(lastSelectionArea))
				continue;

			overlayWindow = context.OverlayWindow;
			break;
		}

		if (overlayWindow is null)
			return; // Monitor no longer exists.

		// Initialize selection area.
		overlayWindow.Activate();
		OverlayWindowVM overlayWindowVM = (OverlayWindowVM)overlayWindow.DataContext;
		stateManager.SetState(OverlayWindowState.Selecting, overlayWindowVM);
		// The saved area is converted from screen coordinates to the overlay's coordinates,
		// between the same Selecting and Selected steps that a user selection goes through.
		areaSelectionManager.SetArea(overlayWindow.RectFromScreen(lastSelectionArea.ToRect()), overlayWindowVM);
		stateManager.SetState(OverlayWindowState.Selected);
	}

	private void CreateSelectionHintObjects()
	{
		// Create overlay objects.
		foreach (OverlayContext context in overlayWindowManager.Contexts)
		{
			SelectionHintObjectVM floatingObject = new(context.OverlayWindowVM, "Icon.ScrollingCapture.Small", null);
			Point mousePosition = Mouse.GetPosition(context.OverlayWindow);
			floatingObject.UpdateFloatingObjectPosition(mousePosition);
			context.OverlayWindowVM.FloatingObject = floatingObject;
		}
	}

	#region OverlayContext

	/// <summary>
	/// Adds the four scrolling-capture panels to the base per-monitor overlay data. A null panel
	/// throws ArgumentNullException. Disposal force-closes the four panels before the base disposal
	/// runs.
	/// </summary>
	private sealed class OverlayContext(
		MonitorInfo monitor,
		OverlayWindow overlayWindow,
		OverlayWindowVM overlayWindowVM,
		ScrollingCaptureStartWindow startWindow,
		ScrollingCaptureActionWindow actionWindow,
		ScrollingCapturePreviewWindow previewWindow,
		ScrollingCaptureMessageWindow messageWindow)
		: OverlayWindowContext(monitor, overlayWindow, overlayWindowVM)
	{
		public ScrollingCaptureStartWindow StartWindow { get; } =
			startWindow ?? throw new ArgumentNullException(nameof(startWindow));

		public ScrollingCaptureActionWindow ActionWindow { get; } =
			actionWindow ?? throw new ArgumentNullException(nameof(actionWindow));

		public ScrollingCapturePreviewWindow PreviewWindow { get; } =
			previewWindow ?? throw new ArgumentNullException(nameof(previewWindow));

		public ScrollingCaptureMessageWindow MessageWindow { get; } =
			messageWindow ?? throw new ArgumentNullException(nameof(messageWindow));

		protected override void Dispose(bool disposing)
		{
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

	#endregion
}
