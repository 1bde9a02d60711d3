/*
 * Runs one interactive screenshot session across every monitor and hands its outcome back as an
 * awaited result. Show captures each monitor into shared memory, opens a maximized overlay per
 * monitor with drawing, action and AI panel windows, restores editor settings and waits on a
 * TaskCompletionSource. OverlayWindowStateManager events drive StateManager_StateChanged, which
 * shows or hides the panels, redraws selection hints, or runs an action. Keyboard shortcuts, right
 * clicks and panel buttons all end in ActionWindowVM_ActionSelected. That handler renders the
 * selected area into a new image, saves settings, calls Hide and completes the task Show is
 * awaiting.
 */
using AudioVideoCore;
using Common;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using VelreTix.Commands;
using VelreTix.SkrChildApp;
using VelreTix.SkrSlaveApp;
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Windows.Win32;
using Windows.Win32.Graphics.Gdi;
using WpfPoint = System.Windows.Point;
using WpfRect = System.Windows.Rect;
using WpfSize = System.Windows.Size;

namespace VelreTix
{
	public class ScreenshotEditingWindowManager
	{
		private readonly SettingsManager settingsManager;
		private readonly Settings settings;
		private readonly VideoModuleAppProxy videoModule;
		private readonly ScreenshotFileFormatsProvider screenshotFileFormatsProvider;
		private readonly ILoggerFactory loggerFactory;
		private readonly ILogger logger;
		/// <summary>
		/// One entry per monitor, keyed by the overlay's view model, so code that holds a selected
		/// or owning view model can reach that monitor's windows, geometry and captured image.
		/// </summary>
		private readonly Dictionary<OverlayWindowVM, OverlayWindowInfo> overlayWindows = [];
		private string baseFileName;
		/// <summary>
		/// Created fresh in each Show call; its StateChanged event is what moves the session
		/// between selecting, editing and finishing.
		/// </summary>
		private OverlayWindowStateManager stateManager;
		private AreaSelectionManager areaSelectionManager;
		private OverlayWindowManager overlayWindowManager;
		private ScreenshotEditingDrawingWindowVM drawingWindowVM;
		private UndoManager undoManager;
		private ScreenshotEditor screenshotEditor;
		private ScreenshotEditorShowState screenshotEditorShowState;
		private CtrlPressWatcher ctrlPressWatcher;
		/// <summary>
		/// Reset in Show so that the first ShowPanels call of each session applies the default tool
		/// once; later calls keep whatever the user picked.
		/// </summary>
		private bool selectedToolRestored;
		/// <summary>
		/// Completed only by ActionWindowVM_ActionSelected; Show awaits it, so Show returns only
		/// once some action has finished.
		/// </summary>
		private TaskCompletionSource<ScreenshotEditingResult> resultTaskSource;

		/// <summary>
		/// Per-monitor state. Image holds that monitor's raw capture and is disposed in Hide; the
		/// three panel windows stay null until the second loop in Show assigns them.
		/// </summary>
		private class OverlayWindowInfo
		{
			public OverlayWindow OverlayWindow { get; }
			public ScreenshotEditingDrawingWindow DrawingWindow { get; set; }
			public ScreenshotEditingActionWindow ActionWindow { get; set; }
			public ScreenshotEditingAiWindow AiWindow { get; set; }
			public string MonitorName { get; }
			public Rectangle MonitorRectangle { get; }
			public int MonitorDpi { get; }
			public SharedMemoryRawImage Image { get; }

			public OverlayWindowInfo(OverlayWindow overlayWindow, string monitorName,
				Rectangle monitorRectangle, int monitorDpi, SharedMemoryRawImage image)
			{
				OverlayWindow = overlayWindow;
				MonitorName = monitorName;
				MonitorRectangle = monitorRectangle;
				MonitorDpi = monitorDpi;
				Image = image;
			}
		}

		public ScreenshotEditingWindowManager(SettingsManager settingsManager, VideoModuleAppProxy videoModule,
			ScreenshotFileFormatsProvider screenshotFileFormatsProvider, ILoggerFactory loggerFactory)
		{
			this.settingsManager = settingsManager;
			settings = settingsManager.Settings;
			this.videoModule = videoModule;
			this.screenshotFileFormatsProvider = screenshotFileFormatsProvider;
			this.loggerFactory = loggerFactory;
			logger = loggerFactory.CreateLogger<ScreenshotEditingWindowManager>();
		}

		/// <summary>
		/// A Ctrl press that is already down when a non-hotkey command starts inverts the
		/// ShouldShowEditor setting, e.g. setting true plus Ctrl gives a capture without the
		/// editor.
		/// </summary>
		public async Task<ScreenshotEditingResult> Show(string baseFileName, CommandInvokeType commandInvokeType)
		{
			this.baseFileName = baseFileName;

			// The foreground window's monitor is used later to decide which overlay gets focus;
			// with no usable foreground window the primary monitor is chosen.
			var monitorHandle = PInvoke.MonitorFromWindow(PInvoke.GetForegroundWindow(),
				MONITOR_FROM_FLAGS.MONITOR_DEFAULTTOPRIMARY);
			MonitorInfo activeMonitor = new MonitorInfo((nint)monitorHandle);

			stateManager = new OverlayWindowStateManager();
			stateManager.StateChanged += StateManager_StateChanged;

			areaSelectionManager = new AreaSelectionManager();

			bool showEditor = settings.ShouldShowEditor;
			ctrlPressWatcher = new CtrlPressWatcher();

			if (commandInvokeType != CommandInvokeType.Hotkey && ctrlPressWatcher.IsDown)
			{
				showEditor = !showEditor;
			}

			screenshotEditorShowState = new ScreenshotEditorShowState(showEditor);

			ctrlPressWatcher.Pressed += CtrlPressWatcher_Pressed;

			// Make screenshots of all monitors
			foreach (MonitorInfo monitor in VirtualScreen.GetMonitors())
			{
				Rectangle monitorRect = monitor.GetRectangle();

				// One BGRA buffer per monitor at the monitor's pixel size;
				// TakeScreenshotSlaveAppCommand receives only its shared memory name, and the
				// capture is awaited before the overlay reads it.
				var image = new SharedMemoryRawImage(new ImageFormat(monitorRect.Size, PixelFormat.Bgra32));

				var takeScreenshotSlaveAppCommand = new TakeScreenshotSlaveAppCommand(videoModule, monitor.MonitorName,
					monitorRect, image.SharedMemoryName, settings.CaptureCursor, logger);

				await takeScreenshotSlaveAppCommand.Execute();

				// Actual overlay window size will be set in Show method (Maximized)
				var overlayWindow = new OverlayWindow(false)
				{
					Width = 1, // DWM bug workaround
					Height = 1, // DWM bug workaround
					Left = 1000000
				};
				// Overlays and all panels share the same key and wheel handlers, so shortcuts work
				// wherever focus lands.
				overlayWindow.PreviewKeyDown += Window_PreviewKeyDown;
				overlayWindow.PreviewMouseWheel += Window_PreviewMouseWheel;
				overlayWindow.PreviewMouseRightButtonDown += OverlayWindow_PreviewMouseRightButtonDown;

				var overlayWindowVM = new OverlayWindowVM(stateManager, areaSelectionManager, overlayWindow,
					monitor.GetScaleFactor(), image.ToBitmapSource());
				overlayWindow.DataContext = overlayWindowVM;

				overlayWindows.Add(overlayWindowVM,
					new OverlayWindowInfo(overlayWindow, monitor.MonitorName, monitorRect, monitor.GetDpi(), image));
			}

			// Built only after every monitor is captured so it receives the complete set of
			// overlay windows.
			overlayWindowManager = new OverlayWindowManager(
				overlayWindows.Select(x => x.Value.OverlayWindow),
				areaSelectionManager);

			foreach (OverlayWindowInfo overlayWindowInfo in overlayWindows.Values)
			{
				overlayWindowInfo.OverlayWindow.Show();
				overlayWindowInfo.OverlayWindow.SetPosition(overlayWindowInfo.MonitorRectangle.Location);
				// BUG: If the window is shown in a Hidden state (Window.Visibility is Hidden) and
				// immediately maximized, the window size settings created in XAML (Width and Height
				// are set to 1 px) will be ignored. As a result, the window will be created in a size
				// different from what is specified.
				overlayWindowInfo.OverlayWindow.WindowState = WindowState.Maximized;
			}

			// A single undo history, drawing view model, action view model and AI view model are
			// shared by the panels on every monitor.
			undoManager = new UndoManager(loggerFactory.CreateLogger<UndoManager>());

			drawingWindowVM = new ScreenshotEditingDrawingWindowVM(stateManager, undoManager);

			var actionWindowVM = new ScreenshotEditingActionWindowVM();
			var aiWindowVM = new ScreenshotEditingAiWindowVM();

			actionWindowVM.ActionSelected += ActionWindowVM_ActionSelected;
			aiWindowVM.ActionSelected += ActionWindowVM_ActionSelected;

			foreach (OverlayWindowInfo overlayWindowInfo in overlayWindows.Values)
			{
				var drawingWindow = new ScreenshotEditingDrawingWindow();
				overlayWindowInfo.DrawingWindow = drawingWindow;
				drawingWindow.Owner = overlayWindowInfo.OverlayWindow;
				drawingWindow.PreviewKeyDown += Window_PreviewKeyDown;
				drawingWindow.PreviewMouseWheel += Window_PreviewMouseWheel;
				drawingWindow.DataContext = drawingWindowVM;
				// Parked far off-screen; Show followed by Hide makes WPF create and lay out each
				// panel once, so ShowPanels can read real ActualWidth and ActualHeight before it
				// first places it.
				drawingWindow.Left = 1000000;

				drawingWindow.Show();
				drawingWindow.Hide();

				var actionWindow = new ScreenshotEditingActionWindow();
				overlayWindowInfo.ActionWindow = actionWindow;
				actionWindow.Owner = overlayWindowInfo.OverlayWindow;
				actionWindow.PreviewKeyDown += Window_PreviewKeyDown;
				actionWindow.PreviewMouseWheel += Window_PreviewMouseWheel;
				actionWindow.DataContext = actionWindowVM;
				actionWindow.Left = 1000000;
				
				actionWindow.Show();
				actionWindow.Hide();

				var aiWindow = new ScreenshotEditingAiWindow();
				overlayWindowInfo.AiWindow = aiWindow;
				aiWindow.Owner = overlayWindowInfo.OverlayWindow;
				aiWindow.PreviewKeyDown += Window_PreviewKeyDown;
				aiWindow.PreviewMouseWheel += Window_PreviewMouseWheel;
				aiWindow.DataContext = aiWindowVM;
				aiWindow.Left = 1000000;

				aiWindow.Show();
				aiWindow.Hide();
			}

			// Built after the panels exist because it uses the shared drawing view model, overlay
			// manager and undo history.
			screenshotEditor = new ScreenshotEditor(drawingWindowVM, overlayWindowManager, stateManager, undoManager);

			CreateSelectionHintObjects();

			// Focuses the overlay on the monitor that held the foreground window; if no overlay
			// matches by name, none is activated here.
			overlayWindows.Values.Where(x => x.MonitorName == activeMonitor.MonitorName).FirstOrDefault()
				?.OverlayWindow.Activate();

			// Must exist before RestoreLastSelectionArea, because setting the Selected state there
			// can run an action at once (editor hidden) and complete this task.
			resultTaskSource = new TaskCompletionSource<ScreenshotEditingResult>();

			selectedToolRestored = false;
			RestoreEditorSettings();

			// A restored area moves the state to Selected, which either shows panels or, without
			// the editor, finishes the capture immediately.
			if (settings.UseLastSelectionArea)
			{
				RestoreLastSelectionArea();
			}

			return await resultTaskSource.Task;
		}

		/// <summary>
		/// Closes every overlay and panel, releases each monitor's captured image and empties the
		/// dictionary, so a later Show starts from nothing. The image passed in the result is a
		/// separate buffer and is not touched here.
		/// </summary>
		public void Hide()
		{
			foreach (OverlayWindowInfo overlayWindowInfo in overlayWindows.Values)
			{
				overlayWindowInfo.OverlayWindow.ForceClose();
				overlayWindowInfo.Image.Dispose();

				overlayWindowInfo.DrawingWindow?.ForceClose();
				overlayWindowInfo.ActionWindow?.ForceClose();
				overlayWindowInfo.AiWindow?.ForceClose();
			}

			overlayWindows.Clear();

			ctrlPressWatcher?.Dispose();
		}

		private void StateManager_StateChanged(object sender, EventArgs e)
		{
			// Maps each state change to panel visibility or a finishing action; panels are shown
			// only for the monitor that owns the selected area.
			switch (stateManager.State)
			{
				case OverlayWindowState.Selecting:
				case OverlayWindowState.MovingFrame:
				case OverlayWindowState.ResizingFrame:
					HidePanels();
					break;

				case OverlayWindowState.DrawingObject:
					// Number and Text tools place objects by clicking and need the panels kept
					// open; drawing on another monitor also leaves them visible.
					if (!drawingWindowVM.SelectedTool.In(DrawingTool.Number, DrawingTool.Text)
					    && overlayWindowManager.GetSelectedWindowVM() == stateManager.ActiveWindowVM)
					{
						// Hide panels if drawing with the mouse on the monitor with the selected area
						HidePanels();
					}

					break;

				case OverlayWindowState.MovingObject:
				case OverlayWindowState.ResizingObject:
					if (overlayWindowManager.GetSelectedWindowVM() == stateManager.ActiveWindowVM)
					{
						// Hide panels if moving or resizing with the mouse on the monitor with the selected area
						HidePanels();
					}

					break;

				case OverlayWindowState.Selected:
					// Selected is also reached after an area is cleared, so HasArea tells a real
					// selection from a reset one; a reset one gets fresh hints.
					if (areaSelectionManager.HasArea)
					{
						if (screenshotEditorShowState.ShouldShow)
						{
							ShowPanels(overlayWindows[areaSelectionManager.Owner]);
						}
						else
						{
							// Screenshot without editor
							ActionWindowVM_ActionSelected(sender,
								new ScreenshotEditingActionSelectedEventArgs(ScreenshotEditingAction.Default));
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
						ShowPanels(overlayWindows[areaSelectionManager.Owner]);
					}

					break;

				case OverlayWindowState.Canceling:
					// Area is cleared before the panels hide so nothing still refers to the old
					// selection.
					areaSelectionManager.Clear();
					HidePanels();
					break;

				case OverlayWindowState.Canceled:
					// Canceled ends the session the same way as the Close action: no image and no
					// file path.
					ActionWindowVM_ActionSelected(sender,
						new ScreenshotEditingActionSelectedEventArgs(ScreenshotEditingAction.Close));
					break;
			}
		}

		private void OverlayWindow_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			// The editor gets the click first; only an unhandled right click clears the selection.
			screenshotEditor.OverlayWindow_PreviewMouseRightButtonDown(sender, e);

			if (e.Handled)
			{
				return;
			}

			// Cancel the selection

			OverlayWindowVM overlayWindowVM = overlayWindowManager.GetSelectedWindowVM();

			if (overlayWindowVM != null
			    && stateManager.State.In(OverlayWindowState.Selected, OverlayWindowState.DrawingToolSelected))
			{
				// Clear area
				stateManager.SetState(OverlayWindowState.Selecting, overlayWindowVM);
				areaSelectionManager.Clear();
				stateManager.SetState(OverlayWindowState.Selected);

				HidePanels();
				e.Handled = true;
			}
		}

		/// <summary>
		/// Common exit path for buttons, shortcuts and state changes. Returning early from the save
		/// or print dialog leaves the session open and the task unfinished. For every action except
		/// Close it copies the selected region of the rendered canvas into a new shared memory
		/// image that goes out in the result; on an exception that image is disposed and the error
		/// rethrown, leaving the task unfinished.
		/// </summary>
		unsafe private void ActionWindowVM_ActionSelected(object sender, ScreenshotEditingActionSelectedEventArgs e)
		{
			SharedMemoryRawImage image = null;
			string filePath = null;

			logger.LogInformation("Screenshot editing action: {action}", e.Action);

			try
			{
				// If the user does not choose a file, then we cancel the whole action
				if (e.Action == ScreenshotEditingAction.SaveToFile)
				{
					filePath = ShowSaveFileDialog();

					if (filePath == null)
					{
						return;
					}
				}

				PrintDialogService printDialogService = null;

				// If the user doesn't configure your printer, then we cancel the whole action
				if (e.Action == ScreenshotEditingAction.Print)
				{
					printDialogService = new PrintDialogService(loggerFactory.CreateLogger<PrintDialogService>());

					if (!printDialogService.Show(overlayWindowManager.GetSelectedWindow()))
					{
						logger.LogInformation("Print canceled");
						return;
					}
				}

				// Tool, thickness and colours are saved for every action, Close included, once
				// both dialogs have been accepted.
				SaveEditorSettings();

				if (e.Action != ScreenshotEditingAction.Close)
				{
					OverlayWindowVM overlayWindowVM = overlayWindowManager.GetSelectedWindowVM();
					OverlayWindowInfo overlayWindowInfo = overlayWindows[overlayWindowVM];
					// Relative coordinates are pixels within the monitor, matching the bitmap
					// rendered below, which spans the whole monitor.
					Rectangle areaRect = overlayWindowVM.GetSelectedAreaInRelativeScreenCoordinates();

					// Returns to Selected before rendering so the captured canvas shows the
					// finished selection state.
					stateManager.SetState(OverlayWindowState.Selected);

					// Get screenshot with a drawing canvas

					var bitmap = new RenderTargetBitmap(overlayWindowInfo.MonitorRectangle.Width,
						overlayWindowInfo.MonitorRectangle.Height,
						overlayWindowInfo.MonitorDpi, overlayWindowInfo.MonitorDpi,
						System.Windows.Media.PixelFormats.Pbgra32);
					bitmap.Render(overlayWindowInfo.OverlayWindow.DrawingCanvas);

					image = new SharedMemoryRawImage(new ImageFormat(areaRect.Size, PixelFormat.Bgra32));

					// The buffer is pinned only for the copy; its length is stride times height,
					// e.g. a 200×100 area with an 800-byte stride needs 80,000 bytes.
					using (MemoryHandle memoryHandle = image.Data[0].Pin())
					{
						bitmap.CopyPixels(new Int32Rect(areaRect.X, areaRect.Y, areaRect.Width, areaRect.Height),
							(IntPtr)memoryHandle.Pointer, image.Stride[0] * image.Format.Height, image.Stride[0]);
					}

					// Printing happens here, before the session closes; the image is still
					// returned in the result.
					if (printDialogService != null)
					{
						new BitmapPrintService().Print(image.ToBitmapSource(), printDialogService.PrinterName,
							printDialogService.PrintTicket);
					}

					SaveLastSelectionArea(overlayWindowVM);
				}

				// Windows are closed before the result is published, so the awaiting caller
				// resumes with the overlays already gone.
				Hide();

				// TrySetResult keeps a second completion from throwing if another action arrives
				// after the first.
				resultTaskSource.TrySetResult(new ScreenshotEditingResult(e.Action, image, filePath));
			}
			catch
			{
				image?.Dispose();

				throw;
			}
		}

		private void CtrlPressWatcher_Pressed(object sender, EventArgs e)
		{
			// The editor preference can be flipped only before the user has committed to an area:
			// while parked with no area, or during dragging.
			if (stateManager.State == OverlayWindowState.Parked && !areaSelectionManager.HasArea
			    || stateManager.State is OverlayWindowState.Selecting)
			{
				screenshotEditorShowState.ToggleShouldShow();
			}
		}

		private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// An open drop-down and text boxes keep their own keys, so typing text never fires
			// tool or action shortcuts.
			if (e.Source is System.Windows.Controls.ComboBox { IsDropDownOpen: true })
			{
				return;
			}

			if (e.OriginalSource is System.Windows.Controls.TextBox)
			{
				return;
			}

			// Null until an area is selected; Escape and Ctrl+A are checked first because they
			// work without a selection.
			OverlayWindowVM overlayWindowVM = overlayWindowManager.GetSelectedWindowVM();

			switch (e.Key)
			{
				case Key.Escape:
					if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
					{
						ActionWindowVM_ActionSelected(sender,
							new ScreenshotEditingActionSelectedEventArgs(ScreenshotEditingAction.Close));
						return;
					}

					break;

				case Key.A:
					if (e.KeyboardDevice.Modifiers == ModifierKeys.Control)
					{
						if (overlayWindowVM == null)
						{
							// Without a selection, Ctrl+A uses the overlay the key arrived on;
							// keys from a panel window leave it null and nothing is selected.
							overlayWindowVM = (sender as OverlayWindow)?.DataContext as OverlayWindowVM;
						}

						if (overlayWindowVM != null
						    && stateManager.State.In(OverlayWindowState.Selected, OverlayWindowState.DrawingToolSelected))
						{
							// Selecting the whole screen forces the editor on, even when Ctrl had
							// switched it off.
							screenshotEditorShowState.SetShouldShow(true);
							overlayWindowVM.SelectAllScreenCommand.ExecuteIfCan();
						}

						e.Handled = true;
						return;
					}

					break;
			}

			// We use overlayWindowVM further

			if (overlayWindowVM == null)
			{
				return;
			}

			// Finishing shortcuts need a selection and return early, so Ctrl+P prints here and
			// never reaches the plain P pencil shortcut below.
			switch (e.Key)
			{
				case Key.Return:
					if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
					{
						ActionWindowVM_ActionSelected(sender,
							new ScreenshotEditingActionSelectedEventArgs(ScreenshotEditingAction.UploadToCloud));
						return;
					}

					break;

				case Key.C:
					if (e.KeyboardDevice.Modifiers == ModifierKeys.Control)
					{
						ActionWindowVM_ActionSelected(sender,
							new ScreenshotEditingActionSelectedEventArgs(ScreenshotEditingAction.CopyToClipboard));
						return;
					}

					break;

				case Key.Insert:
					if (e.KeyboardDevice.Modifiers == ModifierKeys.Control)
					{
						ActionWindowVM_ActionSelected(sender,
							new ScreenshotEditingActionSelectedEventArgs(ScreenshotEditingAction.CopyToClipboard));
						return;
					}

					break;

				case Key.P:
					if (e.KeyboardDevice.Modifiers == ModifierKeys.Control)
					{
						ActionWindowVM_ActionSelected(sender,
							new ScreenshotEditingActionSelectedEventArgs(ScreenshotEditingAction.Print));
						return;
					}

					break;

				case Key.S:
					if (e.KeyboardDevice.Modifiers == ModifierKeys.Control)
					{
						ActionWindowVM_ActionSelected(sender,
							new ScreenshotEditingActionSelectedEventArgs(ScreenshotEditingAction.SaveToFile));
						return;
					}

					break;
			}

			// Tool, undo and delete shortcuts; the handlers do not mark the event handled, so the
			// key still reaches the focused element.
			switch (e.Key)
			{
				case Key.A:
					if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
					{
						drawingWindowVM?.SelectToolByHotkeyCommand.ExecuteIfCan(DrawingTool.Arrow);
					}

					break;

				case Key.L:
					if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
					{
						drawingWindowVM?.SelectToolByHotkeyCommand.ExecuteIfCan(DrawingTool.Line);
					}

					break;

				case Key.P:
					if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
					{
						drawingWindowVM?.SelectToolByHotkeyCommand.ExecuteIfCan(DrawingTool.Pensil);
					}

					break;

				case Key.M:
					if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
					{
						drawingWindowVM?.SelectToolByHotkeyCommand.ExecuteIfCan(DrawingTool.Marker);
					}

					break;

				case Key.R:
					if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
					{
						drawingWindowVM?.SelectToolByHotkeyCommand.ExecuteIfCan(DrawingTool.Rectangle);
					}

					break;

				case Key.O:
					if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
					{
						drawingWindowVM?.SelectToolByHotkeyCommand.ExecuteIfCan(DrawingTool.Oval);
					}

					break;

				case Key.T:
					if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
					{
						drawingWindowVM?.SelectToolByHotkeyCommand.ExecuteIfCan(DrawingTool.Text);
					}

					break;

				case Key.N:
					if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
					{
						drawingWindowVM?.SelectToolByHotkeyCommand.ExecuteIfCan(DrawingTool.Number);
					}

					break;

				case Key.B:
					if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
					{
						drawingWindowVM?.SelectToolByHotkeyCommand.ExecuteIfCan(DrawingTool.Blur);
					}

					break;

				case Key.Z:
					if (e.KeyboardDevice.Modifiers == ModifierKeys.Control)
					{
						undoManager?.UndoCommand.ExecuteIfCan();
					}

					break;

				case Key.Y:
					if (e.KeyboardDevice.Modifiers == ModifierKeys.Control)
					{
						undoManager?.RedoCommand.ExecuteIfCan();
					}

					break;

				case Key.Back:
				case Key.Delete:
					if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
					{
						screenshotEditor?.DeleteSelectedObject();
					}

					break;
			}
		}

		private void Window_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			// The wheel always goes to the thickness command, on overlays and panels alike.
			drawingWindowVM?.ChangeLineThicknessByMouseCommand.Execute(e);
		}

		private void ShowPanels(OverlayWindowInfo overlayWindowInfo)
		{
			OverlayWindow overlayWindow = overlayWindowInfo.OverlayWindow;
			ScreenshotEditingDrawingWindow drawingWindow = overlayWindowInfo.DrawingWindow;
			ScreenshotEditingActionWindow actionWindow = overlayWindowInfo.ActionWindow;
			ScreenshotEditingAiWindow aiWindow = overlayWindowInfo.AiWindow;

			// Panels are null until Show's second loop creates them, so state changes before that
			// point are ignored.
			if (drawingWindow == null || actionWindow == null || aiWindow == null)
				return;

			// Skips repositioning when all three are already showing, so panels do not jump while
			// the area stays selected.
			if (drawingWindow.IsVisible && actionWindow.IsVisible && aiWindow.IsVisible)
				return;

			var drawingWindowSize = new WpfSize(drawingWindow.ActualWidth, drawingWindow.ActualHeight);
			var actionWindowSize = new WpfSize(actionWindow.ActualWidth, actionWindow.ActualHeight);
			var aiWindowSize = new WpfSize(aiWindow.ActualWidth, aiWindow.ActualHeight);
			// Placement is computed in the overlay's own coordinates, then each panel's corner is
			// converted to screen coordinates, because panels are separate top-level windows.
			WpfRect areaRect = areaSelectionManager.Area;
			WpfRect overlayWindowRect = new WpfRect(0, 0, overlayWindow.ActualWidth, overlayWindow.ActualHeight);

			ScreenshotEditingPanelPlacer panelPlacer = new ScreenshotEditingPanelPlacer();
			panelPlacer.CalculatePanelRects(drawingWindowSize, actionWindowSize, aiWindowSize, areaRect,
				overlayWindowRect,
				out WpfRect drawingPanelRect, out WpfRect actionPanelRect, out WpfRect aiPanelRect);

			// In absolute screen coordinates

			WpfPoint drawingPanelLocation = overlayWindow.PointToScreen(drawingPanelRect.Location);
			WpfPoint actionPanelLocation = overlayWindow.PointToScreen(actionPanelRect.Location);
			WpfPoint aiPanelLocation = overlayWindow.PointToScreen(aiPanelRect.Location);

			drawingWindow.SetPosition(drawingPanelLocation);
			actionWindow.SetPosition(actionPanelLocation);
			aiWindow.SetPosition(aiPanelLocation);

			// Only on first reveal with an active tool is the state switched to
			// DrawingToolSelected, so the overlay enters tool mode as the panels appear.
			if (drawingWindow.Visibility != Visibility.Visible && drawingWindowVM.SelectedTool != DrawingTool.None)
			{
				stateManager.SetState(OverlayWindowState.DrawingToolSelected);
			}

			drawingWindow.Show();

			actionWindow.Show();

			aiWindow.Show();

			if (!selectedToolRestored)
			{
				RestoreSelectedTool();
				selectedToolRestored = true;
			}

			// Activating the drawing panel last gives it keyboard focus, so shortcuts reach
			// Window_PreviewKeyDown through it.
			drawingWindow.Activate();
		}

		private void HidePanels()
		{
			// Hides panels on every monitor, not just the selected one, because a selection may
			// have moved between monitors.
			foreach (OverlayWindowInfo overlayWindowInfo in overlayWindows.Values)
			{
				if (overlayWindowInfo.DrawingWindow?.IsVisible == true)
				{
					overlayWindowInfo.DrawingWindow.Hide();
				}

				if (overlayWindowInfo.ActionWindow?.IsVisible == true)
				{
					overlayWindowInfo.ActionWindow.Hide();
				}

				if (overlayWindowInfo.AiWindow?.IsVisible == true)
				{
					overlayWindowInfo.AiWindow?.Hide();
				}
			}
		}

		private string ShowSaveFileDialog()
		{
			// Builds a "Name|*ext" pair per format; FilterIndex is 1-based, so with formats A, B,
			// C and setting B the dialog opens on index 2.
			string filter = "";
			int filterIndex = 1;
			int selectedFilterIndex = 1;

			IReadOnlyList<ScreenshotFileFormat> supportedFormats = screenshotFileFormatsProvider.GetSupportedFormats();
			List<string> supportedFileExtensions =
				supportedFormats.Select(x => screenshotFileFormatsProvider.GetFileExtension(x)).ToList();

			foreach (ScreenshotFileFormat fileFormat in supportedFormats)
			{
				if (filter != "")
				{
					filter += @"|";
				}

				filter += $"{screenshotFileFormatsProvider.GetDisplayName(fileFormat)}|*{screenshotFileFormatsProvider.GetFileExtension(fileFormat)}";

				if (fileFormat == settings.ScreenshotFileFormat)
				{
					selectedFilterIndex = filterIndex;
				}

				filterIndex++;
			}

			var saveFileDialog = new SaveFileDialog
			{
				Filter = filter,
				FilterIndex = selectedFilterIndex,
				FileName = baseFileName
			};

			if (!saveFileDialog.ShowDialog().GetValueOrDefault())
			{
				return null;
			}

			string filePath = saveFileDialog.FileName;

			// The extension check is case-insensitive through ToLowerInvariant; a typed name with
			// a supported extension is kept as is.
			if (supportedFileExtensions.Contains(Path.GetExtension(filePath).ToLowerInvariant()))
			{
				return filePath;
			}

			// Otherwise the extension of the filter chosen in the dialog replaces the typed one,
			// e.g. "shot.txt" with filter 1 becomes "shot" plus the first format's extension.
			string extension = supportedFileExtensions[saveFileDialog.FilterIndex - 1];
			return Path.ChangeExtension(filePath, extension);
		}

		/// <summary>
		/// Compares each editor value with the stored settings and writes the file once, only if at
		/// least one differs.
		/// </summary>
		private void SaveEditorSettings()
		{
			if (drawingWindowVM == null)
			{
				return;
			}

			var needSave = false;

			DrawingTool drawingTool = drawingWindowVM.SelectedTool;

			if (settings.EditorSelectedTool != drawingTool)
			{
				settings.EditorSelectedTool = drawingTool;
				needSave = true;
			}

			// Settings hold whole numbers, so 4.6 is stored as 5; unchanged rounded values avoid a
			// save.
			var lineThickness = (int)Math.Round(screenshotEditor.LineThickness);

			if (settings.EditorSelectedLineThickness != lineThickness)
			{
				settings.EditorSelectedLineThickness = lineThickness;
				needSave = true;
			}

			System.Windows.Media.Color color = screenshotEditor.Color;

			if (settings.EditorSelectedColor != color)
			{
				settings.EditorSelectedColor = color;
				needSave = true;
			}

			List<System.Windows.Media.Color> colors = drawingWindowVM.AvailableColors.ToList();

			if (!settings.EditorAvailableColors.SequenceEqual(colors))
			{
				settings.EditorAvailableColors = colors;
				needSave = true;
			}

			if (needSave)
			{
				settingsManager.SaveSettings();
			}
		}

		/// <summary>
		/// Stored thickness is clamped to 2..60, e.g. 100 becomes 60 and 0 becomes 2. At most nine
		/// stored colours overwrite palette slots in order; slots beyond the stored count keep
		/// their current colours.
		/// </summary>
		private void RestoreEditorSettings()
		{
			drawingWindowVM.SelectedLineThickness = settings.EditorSelectedLineThickness.Clamp(2, 60);

			const int paletteColorsCount = 9;

			for (var i = 0; i < Math.Min(settings.EditorAvailableColors.Count, paletteColorsCount); i++)
			{
				drawingWindowVM.AvailableColors[i] = settings.EditorAvailableColors[i];
			}

			drawingWindowVM.SelectedColor = settings.EditorSelectedColor;
			drawingWindowVM.RaiseSelectedColorChanged();
		}

		private void RestoreSelectedTool()
		{
			// NoneTool and Arrow force that tool every session; any other default reuses the tool
			// saved when the last session ended.
			if (settings.EditorDefaultTool == EditorDefaultTool.NoneTool)
			{
				drawingWindowVM.SelectedTool = DrawingTool.None;
			}
			else if (settings.EditorDefaultTool == EditorDefaultTool.Arrow)
			{
				drawingWindowVM.SelectedTool = DrawingTool.Arrow;
			}
			else
			{
				drawingWindowVM.SelectedTool = settings.EditorSelectedTool;
			}
		}

		/// <summary>
		/// Stored in absolute screen coordinates so it can be matched against monitor rectangles
		/// next time; written only when it changed.
		/// </summary>
		private void SaveLastSelectionArea(OverlayWindowVM overlayWindowVM)
		{
			Rectangle rect = overlayWindowVM.GetSelectedAreaInScreenCoordinates();

			if (settings.ScreenshotLastSelectionArea != rect)
			{
				settings.ScreenshotLastSelectionArea = rect;
				settingsManager.SaveSettings();
			}
		}

		private void RestoreLastSelectionArea()
		{
			Rectangle rect = settings.ScreenshotLastSelectionArea;

			// A zero or negative size means no area has been stored, so nothing is restored.
			if (rect.Width <= 0 || rect.Height <= 0)
			{
				return;
			}

			OverlayWindow overlayWindow = null;

			foreach (OverlayWindowInfo overlayWindowInfo in overlayWindows.Values)
			{
				// The first monitor that fully contains the area is used; an area spanning two
				// monitors, or one on a monitor that is gone, is skipped.
				if (overlayWindowInfo.MonitorRectangle.Contains(rect))
				{
					overlayWindow = overlayWindowInfo.OverlayWindow;
					break;
				}
			}

			if (overlayWindow == null)
			{
				return;
			}

			overlayWindow.Activate();

			var overlayWindowVM = overlayWindow.DataContext as OverlayWindowVM;

			// Mirrors a user drag: Selecting with the owning view model, then the area converted
			// to overlay coordinates, then Selected, which lets StateChanged show panels or
			// finish.
			stateManager.SetState(OverlayWindowState.Selecting, overlayWindowVM);
			areaSelectionManager.SetArea(overlayWindow.RectFromScreen(rect.ToRect()), overlayWindowVM);
			stateManager.SetState(OverlayWindowState.Selected);
		}

		private void CreateSelectionHintObjects()
		{
			// Every overlay gets its own hint, placed at the current mouse position relative to
			// that overlay and sharing the editor show state.
			foreach (OverlayWindow overlayWindow in overlayWindowManager.Windows)
			{
				var overlayWindowVM = overlayWindow.DataContext as OverlayWindowVM;
				var floatingObject =
					new SelectionHintObjectVM(overlayWindowVM, "Icon.Screenshot", screenshotEditorShowState);
				WpfPoint mousePosition = Mouse.GetPosition(overlayWindow);
				floatingObject.UpdateFloatingObjectPosition(mousePosition);
				overlayWindowVM.FloatingObject = floatingObject;
			}
		}
	}
}
