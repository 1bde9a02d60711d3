/*
 * View model for an overlay window in which the user selects a rectangular area by drawing it with
 * the mouse, then moving or resizing it, while the view binds to frame, handle, size-box and
 * floating-object properties. Each mouse drag runs in three steps. The Start command captures the
 * mouse, creates a behavior object and sets a state with this view model as the active window. The
 * move command feeds positions through the behavior into areaSelectionManager. The End command
 * returns the state to Selected and releases capture. Area changes set FrameRect only when this
 * view model owns the area, and both FrameRect and state changes call UpdateProperties to
 * recompute the visibility flags.
 */
using Common;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using Rectangle = System.Drawing.Rectangle;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace VelreTix;

public partial class OverlayWindowVM : ObservableObject {
	/// <summary>
	/// Smallest allowed selection, given to the drawing and resizing behaviors but not to the
	/// moving behavior.
	/// </summary>
	private static readonly Size MinSelectionAreaSize = new(32, 32);

	private readonly OverlayWindowStateManager stateManager;
	private readonly AreaSelectionManager areaSelectionManager;
	private readonly Visual visual;

	private RectangleDrawingBehavior drawingBehavior;
	private RectangleMovingBehavior movingBehavior;
	private RectangleResizingBehavior resizingBehavior;

	/// <summary>
	/// Frame saved by SelectAllScreen so that a second call can restore it; a zero-size value means
	/// there is nothing to restore.
	/// </summary>
	private Rect oldFrameRect;

	public double MonitorScaleFactor { get; }

	[ObservableProperty]
	private BitmapSource? backgroundImage;

	[ObservableProperty]
	private ObservableCollection<VisualObjectVM> visualObjects = new();

	[ObservableProperty]
	private FloatingObjectVM? floatingObject;

	[ObservableProperty]
	private bool floatingObjectVisible;

	[ObservableProperty]
	private bool isMouseOverWindow;

	[ObservableProperty]
	private Cursor cursor = Cursors.Cross;

	/// <summary>
	/// Together with WindowObservedHeight this gives the window bounds Rect(0, 0, width, height),
	/// which limits every behavior, the full-window selection and the size box.
	/// </summary>
	[ObservableProperty]
	private double windowObservedWidth;

	[ObservableProperty]
	private double windowObservedHeight;

	[ObservableProperty]
	private Rect frameRect;

	[ObservableProperty]
	private Rect frameBorderRect;

	[ObservableProperty]
	private bool frameBorderVisible;

	[ObservableProperty]
	private bool canResize;

	[ObservableProperty]
	private bool resizeHandlesVisible;

	[ObservableProperty]
	private bool areaInsideFrameVisible;

	/// <summary>
	/// Selection size in integer screen pixels, formatted as "W x H".
	/// </summary>
	[ObservableProperty]
	private string frameSizeBoxText;

	[ObservableProperty]
	private double frameSizeBoxLeft;

	[ObservableProperty]
	private double frameSizeBoxTop;

	/// <summary>
	/// The size box's rendered size, used to place it above the frame; only a width change triggers
	/// repositioning.
	/// </summary>
	[ObservableProperty]
	private double frameSizeBoxObservedWidth;

	[ObservableProperty]
	private double frameSizeBoxObservedHeight;

	[ObservableProperty]
	private bool frameSizeBoxVisible;

	public OverlayWindowVM(OverlayWindowStateManager stateManager, AreaSelectionManager areaSelectionManager,
		Visual visual, double monitorScaleFactor, BitmapSource? backgroundImage = null) {
		this.stateManager = stateManager;
		this.areaSelectionManager = areaSelectionManager;
		this.visual = visual;
		MonitorScaleFactor = monitorScaleFactor;
		BackgroundImage = backgroundImage;

		// Both handlers stay subscribed for the lifetime of the managers, because nothing here
		// unsubscribes them.
		stateManager.StateChanged += StateManager_StateChanged;
		areaSelectionManager.AreaChanged += AreaSelectionManager_AreaChanged;
	}

	private void StateManager_StateChanged(object? sender, EventArgs e) {
		UpdateProperties();
		UpdateFloatingObjectVisibility();
	}

	private void AreaSelectionManager_AreaChanged(object? sender, EventArgs e) {
		// When another view model owns the area, FrameRect becomes a zero rectangle, so
		// OnFrameRectChanged hides this window's border, handles and size box.
		FrameRect = areaSelectionManager.Owner == this ? areaSelectionManager.Area : new();
	}

	[RelayCommand]
	private void StartDraw(MouseButtonEventArgs e) {
		// A new selection can only begin from None, so pressing inside an existing selection does
		// not start drawing.
		if (stateManager.State == OverlayWindowState.None) {
			CaptureMouse(e.Source as UIElement);
			Point point = e.GetPosition(null);
			// The behavior gets the window bounds, the press point, the minimum size and the
			// screen pixel size of the visual.
			drawingBehavior = new RectangleDrawingBehavior(new Rect(0, 0, WindowObservedWidth, WindowObservedHeight), 
				point, MinSelectionAreaSize, visual.GetScreenPixelSize());
			// Starts from a zero-size area at the press point owned by this view model, then makes
			// this window active so that only it handles the Draw and EndDraw calls that follow.
			areaSelectionManager.SetArea(new Rect(point, point), this);
			stateManager.SetState(OverlayWindowState.Selecting, this);
		}
	}

	[RelayCommand]
	private void Draw(MouseEventArgs e) {
		// The ActiveWindowVM check makes other view models sharing the same state ignore this
		// drag.
		if (stateManager.State == OverlayWindowState.Selecting && stateManager.ActiveWindowVM == this) {
			areaSelectionManager.SetArea(drawingBehavior.ProcessMouseMove(e.GetPosition(null)), this);
		}
	}

	[RelayCommand]
	private void EndDraw(MouseButtonEventArgs e) {
		if (stateManager.State == OverlayWindowState.Selecting && stateManager.ActiveWindowVM == this) {
			// The final rectangle comes from the behavior's Complete rather than from the last
			// mouse position.
			areaSelectionManager.SetArea(drawingBehavior.Complete(), this);
			stateManager.SetState(OverlayWindowState.Selected);
			(e.Source as UIElement).ReleaseMouseCapture();
		}
	}

	[RelayCommand]
	private void StartMove(MouseButtonEventArgs e) {
		if (stateManager.State == OverlayWindowState.Selected) {
			CaptureMouse(e.Source as UIElement);
			// The moving behavior starts from the current frame, the window bounds and the press
			// point; it gets no minimum size because moving does not change the size.
			movingBehavior = new RectangleMovingBehavior(FrameRect, new Rect(0, 0, WindowObservedWidth, WindowObservedHeight),
				e.GetPosition(null));
			stateManager.SetState(OverlayWindowState.MovingFrame, this);
		}
	}

	[RelayCommand]
	private void Move(MouseEventArgs e) {
		if (stateManager.State == OverlayWindowState.MovingFrame && stateManager.ActiveWindowVM == this) {
			areaSelectionManager.SetArea(movingBehavior.ProcessMouseMove(e.GetPosition(null)), this);
		}
	}

	[RelayCommand]
	private void EndMove(MouseButtonEventArgs e) {
		if (stateManager.State == OverlayWindowState.MovingFrame && stateManager.ActiveWindowVM == this) {
			// No area is set here, because the last Move call already stored the final position.
			stateManager.SetState(OverlayWindowState.Selected);
			(e.Source as UIElement).ReleaseMouseCapture();
		}
	}

	[RelayCommand]
	private void StartResizeTopLeft(MouseButtonEventArgs e) => StartResize(e, RectHandle.TopLeft);

	[RelayCommand]
	private void StartResizeTop(MouseButtonEventArgs e) => StartResize(e, RectHandle.Top);

	[RelayCommand]
	private void StartResizeTopRight(MouseButtonEventArgs e) => StartResize(e, RectHandle.TopRight);

	[RelayCommand]
	private void StartResizeRight(MouseButtonEventArgs e) => StartResize(e, RectHandle.Right);

	[RelayCommand]
	private void StartResizeBottomRight(MouseButtonEventArgs e) => StartResize(e, RectHandle.BottomRight);

	[RelayCommand]
	private void StartResizeBottom(MouseButtonEventArgs e) => StartResize(e, RectHandle.Bottom);

	[RelayCommand]
	private void StartResizeBottomLeft(MouseButtonEventArgs e) => StartResize(e, RectHandle.BottomLeft);

	[RelayCommand]
	private void StartResizeLeft(MouseButtonEventArgs e) => StartResize(e, RectHandle.Left);

	private void StartResize(MouseButtonEventArgs e, RectHandle resizeHandle) {
		// Resizing may start while a drawing tool is selected or text is being edited, but it
		// always ends in Selected.
		if (stateManager.State.In(OverlayWindowState.Selected, OverlayWindowState.DrawingToolSelected, OverlayWindowState.EditingText)) {
			CaptureMouse(e.Source as UIElement);
			resizingBehavior = new RectangleResizingBehavior(FrameRect, new Rect(0, 0, WindowObservedWidth, WindowObservedHeight),
				resizeHandle, e.GetPosition(null), MinSelectionAreaSize);
			stateManager.SetState(OverlayWindowState.ResizingFrame, this);
			// Marking the routed event handled stops later handlers that do not opt in to handled
			// events from also treating this press, for example as the start of a move.
			e.Handled = true;
		}
	}

	[RelayCommand]
	private void Resize(MouseEventArgs e) {
		if (stateManager.State == OverlayWindowState.ResizingFrame && stateManager.ActiveWindowVM == this) {
			areaSelectionManager.SetArea(resizingBehavior.ProcessMouseMove(e.GetPosition(null)), this);
			e.Handled = true;
		}
	}

	[RelayCommand]
	private void EndResize(MouseButtonEventArgs e) {
		if (stateManager.State == OverlayWindowState.ResizingFrame && stateManager.ActiveWindowVM == this) {
			stateManager.SetState(OverlayWindowState.Selected);
			(e.Source as UIElement).ReleaseMouseCapture();
			e.Handled = true;
		}
	}

	[RelayCommand]
	private void UpdateFloatingObjectOnMouseMove(MouseEventArgs e) {
		// The position is updated before visibility is recomputed, so the floating object appears
		// where the mouse is.
		FloatingObject?.UpdateFloatingObjectPosition(e.GetPosition(null));
		UpdateFloatingObjectVisibility();
	}

	[RelayCommand]
	private void UpdateFloatingObjectOnMouseLeave() {
		UpdateFloatingObjectVisibility();
	}

	[RelayCommand]
	private void SelectAllScreen() {
		// Toggles between the whole window and the previous frame. For example, in a 1920x1080
		// window with frame (100,100,200,150), the first call saves that frame and selects
		// (0,0,1920,1080). The second call restores (100,100,200,150) and clears the saved value.
		// The state passes through Selecting with this window active before ending in Selected.
		Rect selectionArea = new(0, 0, WindowObservedWidth, WindowObservedHeight);
		if (FrameRect != selectionArea) {
			stateManager.SetState(OverlayWindowState.Selecting, this);
			oldFrameRect = FrameRect;
			areaSelectionManager.SetArea(selectionArea, this);
			stateManager.SetState(OverlayWindowState.Selected);
		} else if (oldFrameRect.Width > 0 && oldFrameRect.Height > 0) {
			stateManager.SetState(OverlayWindowState.Selecting, this);
			areaSelectionManager.SetArea(oldFrameRect, this);
			oldFrameRect = default;
			stateManager.SetState(OverlayWindowState.Selected);
		}
	}

	[RelayCommand]
	private void StartCancelSelection() {
		// Cancelling is split into two steps: a start that enters Canceling, and an end that
		// completes it only if this window is still active; CancelSelection cancels at once in any
		// state.
		if (stateManager.State.In(OverlayWindowState.Selected, OverlayWindowState.DrawingToolSelected)) {
			stateManager.SetState(OverlayWindowState.Canceling, this);
		}
	}

	[RelayCommand]
	private void EndCancelSelection() {
		if (stateManager.State == OverlayWindowState.Canceling && stateManager.ActiveWindowVM == this) {
			stateManager.SetState(OverlayWindowState.Canceled);
		}
	}

	[RelayCommand]
	private void CancelSelection() {
		stateManager.SetState(OverlayWindowState.Canceled);
	}

	public Rectangle GetSelectedAreaInScreenCoordinates() {
		// Returns an all-zero rectangle when the visual has no presentation source, because WPF
		// screen conversion needs one, or when the frame has no area.
		if (PresentationSource.FromVisual(visual) == null || FrameRect.Width <= 0 || FrameRect.Height <= 0) {
			return default;
		}
		// Converts the frame from window units to screen coordinates and then to an integer
		// rectangle.
		Rectangle newArea = visual.RectToScreen(FrameRect).ToRectangle();
		return newArea;
	}

	public Rectangle GetSelectedAreaInRelativeScreenCoordinates() {
		if (PresentationSource.FromVisual(visual) == null || FrameRect.Width <= 0 || FrameRect.Height <= 0) {
			return default;
		}
		Rectangle newArea = visual.RectToScreen(FrameRect).ToRectangle();
		// Subtracts the screen position of the window origin. For example, a window at screen
		// (1920,0) with a frame at screen (2020,100) gives (100,100).
		System.Drawing.Point topLeftPoint = visual.PointToScreen(new Point(0, 0)).ToIntPoint();
		newArea.Offset(-topLeftPoint.X, -topLeftPoint.Y);
		return newArea;
	}

	private void UpdateProperties() {
		FrameBorderVisible = areaSelectionManager.HasArea && areaSelectionManager.Owner == this;
		// Moves the border one unit up and left while keeping the right and bottom edges: frame
		// (10,10,100,50) becomes (9,9,101,51).
		FrameBorderRect = FrameBorderVisible ? new Rect(FrameRect.X - 1, FrameRect.Y - 1, FrameRect.Width + 1, FrameRect.Height + 1) : FrameRect;
		CanResize = FrameBorderVisible && stateManager.State.In(
			OverlayWindowState.Selected,
			OverlayWindowState.ResizingFrame,
			OverlayWindowState.DrawingToolSelected,
			OverlayWindowState.DrawingObject,
			OverlayWindowState.ReadyToMoveObject,
			OverlayWindowState.MovingObject,
			OverlayWindowState.ResizingObject,
			OverlayWindowState.EditingText);
		// Handles are hidden during a resize while the frame stays resizable.
		ResizeHandlesVisible = CanResize && stateManager.State != OverlayWindowState.ResizingFrame;
		AreaInsideFrameVisible = FrameBorderVisible && stateManager.State.In(
			OverlayWindowState.Selected,
			OverlayWindowState.MovingFrame,
			OverlayWindowState.ResizingFrame);
		// The size box text and position are recomputed even while the box is hidden, so they are
		// current when it appears.
		UpdateFrameSizeBoxText();
		UpdateFrameSizeBoxPosition();
		FrameSizeBoxVisible = FrameBorderVisible && stateManager.State.In(
			OverlayWindowState.Selected,
			OverlayWindowState.Selecting,
			OverlayWindowState.MovingFrame,
			OverlayWindowState.ResizingFrame,
			OverlayWindowState.DrawingToolSelected,
			OverlayWindowState.DrawingObject,
			OverlayWindowState.ReadyToMoveObject,
			OverlayWindowState.MovingObject,
			OverlayWindowState.ResizingObject,
			OverlayWindowState.EditingText);
	}

	private void UpdateFrameSizeBoxText() {
		Rectangle selectedArea = GetSelectedAreaInScreenCoordinates();
		// With no area, or no presentation source, this shows "0 x 0".
		FrameSizeBoxText = $"{selectedArea.Width} x {selectedArea.Height}";
	}

	private void UpdateFrameSizeBoxPosition() {
		// Places the box 3 units above the border. If that goes off the top, it moves inside the
		// frame at (+4,+4): with border top 10 and box height 20, the top would be -13, so it
		// moves to 14. MoveInsideRect then keeps it within the window.
		Rect frameSizeBoxRect = new Rect(FrameBorderRect.Left, FrameBorderRect.Top - FrameSizeBoxObservedHeight - 3,
			FrameSizeBoxObservedWidth, FrameSizeBoxObservedHeight);
		if (frameSizeBoxRect.Top < 0) {
			frameSizeBoxRect.Location = new Point(FrameBorderRect.Left + 4, FrameBorderRect.Top + 4);
		}
		frameSizeBoxRect = frameSizeBoxRect.MoveInsideRect(new Rect(0, 0, WindowObservedWidth, WindowObservedHeight));
		FrameSizeBoxLeft = frameSizeBoxRect.Left;
		FrameSizeBoxTop = frameSizeBoxRect.Top;
	}

	private void UpdateFloatingObjectVisibility() {
		// The floating object shows before any selection exists, or with a drawing tool or text
		// editing active while the mouse is over the drawing zone.
		FloatingObjectVisible = FloatingObject != null && IsMouseOverWindow && (
			(stateManager.State == OverlayWindowState.None && !areaSelectionManager.HasArea) ||
			(stateManager.State.In(OverlayWindowState.DrawingToolSelected, OverlayWindowState.EditingText) && IsMouseOverFloatingZone()));
	}

	private bool IsMouseOverFloatingZone() {
		// Walks up the visual tree from the element under the mouse. Elements bound to
		// FloatingObject are skipped. The first element bound to a VisualObjectVM gives false, and
		// an element named DrawingCanvas or DarkArea gives true. Reaching the root gives false.
		DependencyObject? visual = Mouse.DirectlyOver as DependencyObject;
		while (visual != null) {
			if (visual is FrameworkElement frameworkElement && frameworkElement.DataContext != FloatingObject) {
				if (frameworkElement.DataContext is VisualObjectVM) {
					return false;
				}
				if (!string.IsNullOrEmpty(frameworkElement.Name) && frameworkElement.Name.In("DrawingCanvas", "DarkArea")) {
					return true;
				}
			}
			visual = VisualTreeHelper.GetParent(visual);
		}
		return false;
	}

	private void CaptureMouse(UIElement element) {
		// The queued call runs at Input priority after the current handler returns.
		element.CaptureMouse();
		// Метод CaptureMouse почему-то не сразу начинает работать, поэтому после вызова ещё раз вызываем его через диспетчер
		Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, () => {
			element.CaptureMouse();
		});
	}

	partial void OnFloatingObjectChanged(FloatingObjectVM? value) {
		UpdateFloatingObjectVisibility();
		// The cursor follows the floating object and falls back to the cross when there is none.
		Cursor = value?.FloatingCursor ?? Cursors.Cross;
	}

	partial void OnIsMouseOverWindowChanged(bool value) {
		UpdateFloatingObjectVisibility();
	}

	/// <summary>
	/// Any frame change, whether from a drag or from another owner, refreshes every derived
	/// property.
	/// </summary>
	partial void OnFrameRectChanged(Rect value) {
		UpdateProperties();
	}

	/// <summary>
	/// Only a width change repositions the box; a height change alone does not trigger this.
	/// </summary>
	partial void OnFrameSizeBoxObservedWidthChanged(double value) {
		UpdateFrameSizeBoxPosition();
	}
}
