/*
 * Lets the user pick a rectangle in an overlay window by dragging it out, moving it, resizing it
 * from handles, toggling full-window selection or nudging it with arrow keys. Each mouse gesture
 * is a Start, move, End triple. Start captures the mouse, builds a behavior object from the
 * current frame and window bounds, and puts the shared state manager into a gesture state with
 * this VM as active window. Moves push the behavior's rectangle into the shared area manager, and
 * End returns to Selected. AreaChanged copies the area into FrameRect only for the owning VM, and
 * changes to FrameRect or state recompute the derived display properties.
 */
using Common;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RectangleDrawingCalculator = System.Drawing.Rectangle;
using Point = System.Windows.Point;
using Vector = System.Windows.Vector;

namespace Dalvator;

public partial class OverlayWindowVM : LocalizableObservableObject
{
    public double MonitorScaleFactor { get; }

    /// <summary>
    /// Minimum frame size for the drawing and resizing behaviors and for Shift+arrow resizing; the
    /// constructor turns a default (0,0) argument into 11 x 11.
    /// </summary>
    private readonly Size minSelectionAreaSize;

    private readonly OverlayWindowStateManager stateManager;
    private readonly AreaSelectionManager areaSelectionManager;

    private readonly Visual visual;
    public Visual Visual => visual;

    private RectangleDrawingBehavior? drawingBehavior;
    private RectangleMovingBehavior? movingBehavior;
    private RectangleResizingBehavior? resizingBehavior;

    /// <summary>
    /// Frame saved by SelectAllScreen before it grows the selection to the whole window, so that a
    /// second call can restore it; reset to default after restoring.
    /// </summary>
    private Rect oldFrameRect;

    /// <summary>
    /// Raised by RescaleAfterDpiChange, after the area is scaled, with the factor used.
    /// </summary>
    public event EventHandler<CoordinatesRescaledEventArgs>? CoordinatesRescaled;

    [ObservableProperty]
    private ObservableCollection<VisualObjectVM> visualObjects = new();

    [ObservableProperty]
    private BitmapSource? backgroundImage;

    [ObservableProperty]
    private FloatingObjectVM? floatingObject;

    [ObservableProperty]
    private bool floatingObjectVisible;

    [ObservableProperty]
    private bool isMouseOverWindow;

    [ObservableProperty]
    private Cursor cursor = Cursors.Cross;

    /// <summary>
    /// Together with WindowObservedHeight this forms the bounding rect (0, 0, width, height) that
    /// every behavior and the size box are kept inside.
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
    private bool frameInnerAreaHitTestEnabledForMoving;

    [ObservableProperty]
    private string? frameSizeBoxText;

    [ObservableProperty]
    private double frameSizeBoxLeft;

    [ObservableProperty]
    private double frameSizeBoxTop;

    [ObservableProperty]
    private double frameSizeBoxObservedWidth;

    [ObservableProperty]
    private double frameSizeBoxObservedHeight;

    [ObservableProperty]
    private bool frameSizeBoxVisible;

    [ObservableProperty]
    private bool frameInnerAreaHitTestEnabledForDrawing;

    public OverlayWindowVM(OverlayWindowStateManager stateManager, AreaSelectionManager areaSelectionManager,
        Visual visual, double monitorScaleFactor, Size minSelectionAreaSize = default, BitmapSource? backgroundImage = null)
    {
        this.stateManager = stateManager;
        this.areaSelectionManager = areaSelectionManager;

        this.visual = visual;

        MonitorScaleFactor = monitorScaleFactor;

        // A Size of 0 x 0 equals default, so passing it explicitly also gives the 11 x 11
        // fallback.
        this.minSelectionAreaSize = minSelectionAreaSize == default ? new Size(11, 11) : minSelectionAreaSize;

        BackgroundImage = backgroundImage;

        // CaptureStarted goes to the same handler because IsCapturing feeds CanResize, the
        // hit-test flags and size-box visibility, which must be recomputed when capture begins.
        stateManager.StateChanged += StateManager_StateChanged;
        stateManager.CaptureStarted += StateManager_StateChanged;

        areaSelectionManager.AreaChanged += AreaSelectionManager_AreaChanged;
    }

    private void StateManager_StateChanged(object? sender, EventArgs e)
    {
        UpdateProperties();
        UpdateFloatingObjectVisibility();
    }

    private void AreaSelectionManager_AreaChanged(object? sender, EventArgs e)
    {
        // A VM that does not own the area gets an empty rect. Assigning FrameRect runs
        // OnFrameRectChanged and so UpdateProperties, but only when the value actually changes.
        FrameRect = areaSelectionManager.Owner == this ? areaSelectionManager.Area : default;
    }

    [RelayCommand]
    private void StartDraw(MouseButtonEventArgs e)
    {
        // A drag can only start from Selected while not capturing. Capturing the mouse keeps move
        // and up events arriving when the pointer leaves the element.
        if (stateManager.State != OverlayWindowState.Selected || stateManager.IsCapturing)
        {
            return;
        }

        (e.Source as UIElement)!.CaptureMouse();

        // GetPosition(null) gives the point relative to the window's root element, the same space
        // as FrameRect and the bounding rect.
        var pMouse = e.GetPosition(null);

        drawingBehavior = new(GetBoundingRect(), pMouse, minSelectionAreaSize, visual.GetScreenPixelSize());

        // A zero-size area at the press point makes this VM the area owner before SetState runs
        // the state handlers, so UpdateProperties already sees Owner == this.
        areaSelectionManager.SetArea(new(pMouse, pMouse), this);

        stateManager.SetState(OverlayWindowState.Selecting, this);
    }

    [RelayCommand]
    private void Draw(MouseEventArgs e)
    {
        // Only the VM that started the drag handles its moves, even though other overlay VMs may
        // receive the same commands.
        if (stateManager.State != OverlayWindowState.Selecting || stateManager.ActiveWindowVM != this)
        {
            return;
        }

        // The Shift check uses equality, so Shift held with any other modifier does not count.
        areaSelectionManager.SetArea(
            drawingBehavior!.ProcessMouseMove(e.GetPosition(null), Keyboard.Modifiers == ModifierKeys.Shift), this);
    }

    [RelayCommand]
    private void EndDraw(MouseButtonEventArgs e)
    {
        if (stateManager.State != OverlayWindowState.Selecting || stateManager.ActiveWindowVM != this)
        {
            return;
        }

        // The behavior's final rectangle replaces the last one set during the drag.
        areaSelectionManager.SetArea(drawingBehavior!.Complete(), this);

        stateManager.SetState(OverlayWindowState.Selected);

        (e.Source as UIElement)!.ReleaseMouseCapture();
    }

    [RelayCommand]
    private void StartMove(MouseButtonEventArgs e)
    {
        if (stateManager.State != OverlayWindowState.Selected || stateManager.IsCapturing)
        {
            return;
        }

        (e.Source as UIElement)!.CaptureMouse();

        // The move behavior keeps the grab point relative to the frame as it was when the press
        // happened.
        movingBehavior = new(FrameRect, GetBoundingRect(), e.GetPosition(null));

        stateManager.SetState(OverlayWindowState.MovingFrame, this);
    }

    [RelayCommand]
    private void Move(MouseEventArgs e)
    {
        if (stateManager.State != OverlayWindowState.MovingFrame || stateManager.ActiveWindowVM != this)
        {
            return;
        }

        areaSelectionManager.SetArea(movingBehavior!.ProcessMouseMove(e.GetPosition(null)), this);
    }

    [RelayCommand]
    private void EndMove(MouseButtonEventArgs e)
    {
        if (stateManager.State != OverlayWindowState.MovingFrame || stateManager.ActiveWindowVM != this)
        {
            return;
        }

        // No SetArea here: the last rectangle from Move stays as the selection.
        stateManager.SetState(OverlayWindowState.Selected);

        (e.Source as UIElement)!.ReleaseMouseCapture();
    }

    /// <summary>
    /// The eight StartResize commands each pass one fixed RectHandle, so each handle in the view
    /// binds its own parameterless command.
    /// </summary>
    [RelayCommand]
    private void StartResizeTopLeft(MouseButtonEventArgs e)
    {
        StartResize(e, RectHandle.TopLeft);
    }

    [RelayCommand]
    private void StartResizeTop(MouseButtonEventArgs e)
    {
        StartResize(e, RectHandle.Top);
    }

    [RelayCommand]
    private void StartResizeTopRight(MouseButtonEventArgs e)
    {
        StartResize(e, RectHandle.TopRight);
    }

    [RelayCommand]
    private void StartResizeRight(MouseButtonEventArgs e)
    {
        StartResize(e, RectHandle.Right);
    }

    [RelayCommand]
    private void StartResizeBottomRight(MouseButtonEventArgs e)
    {
        StartResize(e, RectHandle.BottomRight);
    }

    [RelayCommand]
    private void StartResizeBottom(MouseButtonEventArgs e)
    {
        StartResize(e, RectHandle.Bottom);
    }

    [RelayCommand]
    private void StartResizeBottomLeft(MouseButtonEventArgs e)
    {
        StartResize(e, RectHandle.BottomLeft);
    }

    [RelayCommand]
    private void StartResizeLeft(MouseButtonEventArgs e)
    {
        StartResize(e, RectHandle.Left);
    }

    private void StartResize(MouseButtonEventArgs e, RectHandle resizeHandle)
    {
        // Resizing can start from Selected, DrawingToolSelected or EditingText, with no
        // IsCapturing check. EndResize always returns to Selected, whichever of these it began in.
        if (!(stateManager.State is OverlayWindowState.Selected or OverlayWindowState.DrawingToolSelected or
                OverlayWindowState.EditingText))
        {
            return;
        }

        (e.Source as UIElement)!.CaptureMouse();

        resizingBehavior = new(FrameRect, GetBoundingRect(), resizeHandle, e.GetPosition(null), minSelectionAreaSize);

        stateManager.SetState(OverlayWindowState.ResizingFrame, this);

        // Marking the routed event handled keeps elements further along the route, such as the
        // frame's move area, from also starting a gesture from this press.
        e.Handled = true;
    }

    [RelayCommand]
    private void Resize(MouseEventArgs e)
    {
        if (stateManager.State != OverlayWindowState.ResizingFrame || stateManager.ActiveWindowVM != this)
        {
            return;
        }

        areaSelectionManager.SetArea(
            resizingBehavior!.ProcessMouseMove(e.GetPosition(null), Keyboard.Modifiers == ModifierKeys.Shift), this);

        e.Handled = true;
    }

    [RelayCommand]
    private void EndResize(MouseButtonEventArgs e)
    {
        if (stateManager.State != OverlayWindowState.ResizingFrame || stateManager.ActiveWindowVM != this)
        {
            return;
        }

        stateManager.SetState(OverlayWindowState.Selected);

        (e.Source as UIElement)!.ReleaseMouseCapture();

        e.Handled = true;
    }

    [RelayCommand]
    private void UpdateFloatingObjectOnMouseMove(MouseEventArgs e)
    {
        // The position comes from the visual's cursor position, not from the event arguments.
        FloatingObject?.UpdateFloatingObjectPosition(visual.GetCursorPosition());

        UpdateFloatingObjectVisibility();
    }

    [RelayCommand]
    private void UpdateFloatingObjectOnMouseLeave()
    {
        UpdateFloatingObjectVisibility();
    }

    [RelayCommand]
    private void SelectAllScreen()
    {
        // Toggles the selection. With frame (10,10,100,50) in an 800 x 600 window, the first call
        // saves it and selects (0,0,800,600); the next call finds them equal and restores
        // (10,10,100,50). Each change is wrapped in Selecting then Selected, like a drawn
        // selection.
        var bRect = GetBoundingRect();
        if (FrameRect != bRect)
        {
            stateManager.SetState(OverlayWindowState.Selecting, this);

            oldFrameRect = FrameRect;

            areaSelectionManager.SetArea(bRect, this);

            stateManager.SetState(OverlayWindowState.Selected);
        }
        else
        {
            // Nothing is restored when no frame was saved, for example when the frame already
            // filled the window before the first call.
            if (oldFrameRect is { Width: > 0, Height: > 0 })
            {
                stateManager.SetState(OverlayWindowState.Selecting, this);

                areaSelectionManager.SetArea(oldFrameRect, this);

                oldFrameRect = default;

                stateManager.SetState(OverlayWindowState.Selected);
            }
        }
    }

    [RelayCommand]
    private void StartCancelSelection()
    {
        // Cancelling takes two steps: Start marks this VM as the one canceling, and End only
        // completes it for that same VM.
        if (!(stateManager.State is OverlayWindowState.Selected or OverlayWindowState.DrawingToolSelected) ||
            stateManager.IsCapturing)
        {
            return;
        }

        stateManager.SetState(OverlayWindowState.Canceling, this);
    }

    [RelayCommand]
    private void EndCancelSelection()
    {
        if (stateManager.State != OverlayWindowState.Canceling || stateManager.ActiveWindowVM != this)
        {
            return;
        }

        stateManager.SetState(OverlayWindowState.Canceled);
    }

    public void RescaleAfterDpiChange(double factor)
    {
        if (!stateManager.IsCapturing || areaSelectionManager.Owner != this)
        {
            return;
        }

        var area = areaSelectionManager.Area;

        // Rect is a struct, so area is a local copy. Scale changes the copy and SetArea stores it
        // back.
        area.Scale(factor, factor);

        areaSelectionManager.SetArea(area, this);

        CoordinatesRescaled?.Invoke(this, new(factor));
    }

    public bool ProcessKey(Key key, ModifierKeys modifiers)
    {
        // Only no modifier or exactly Shift is handled; any other combination returns false.
        if (modifiers is not ModifierKeys.None and not ModifierKeys.Shift)
        {
            return false;
        }

        Vector v;

        // Unit step per arrow key, with y growing downward.
        switch (key)
        {
            case Key.Up:
                v = new(0, -1);
                break;
            case Key.Down:
                v = new(0, 1);
                break;
            case Key.Left:
                v = new(-1, 0);
                break;
            case Key.Right:
                v = new(1, 0);
                break;
            default:
                return false;
        }

        // Arrow keys only move or resize the frame in the Selected state and while not capturing.
        // In any other state they are still reported as handled, which returns true.
        if (stateManager.State == OverlayWindowState.Selected && !stateManager.IsCapturing)
        {
            var screenPixelSize = visual.GetScreenPixelSize();

            // The step is scaled by the screen pixel size; if that is 0.8 x 0.8, Left gives (-0.8,
            // 0).
            var wv = new Vector(v.X * screenPixelSize.Width, v.Y * screenPixelSize.Height);

            // The AdjustingFrame bracket makes the state handlers run around the change just as
            // for a mouse gesture.
            stateManager.SetState(OverlayWindowState.AdjustingFrame, this);

            areaSelectionManager.SetArea(modifiers == ModifierKeys.Shift
                    ? new RectangleVectorResizingBehavior(FrameRect, GetBoundingRect(), minSelectionAreaSize).Resize(wv)
                    : new RectangleVectorMovingBehavior(FrameRect, GetBoundingRect()).Move(wv)
                , this);

            stateManager.SetState(OverlayWindowState.Selected);
        }

        return true;
    }

    public void Detach()
    {
        // Removes all three subscriptions made in the constructor; otherwise the managers keep
        // referencing and calling this VM.
        stateManager.StateChanged -= StateManager_StateChanged;
        stateManager.CaptureStarted -= StateManager_StateChanged;

        areaSelectionManager.AreaChanged -= AreaSelectionManager_AreaChanged;
    }

    //========================================= Update VM Properties ========================================

    private void UpdateProperties()
    {
        FrameBorderVisible = areaSelectionManager.HasArea && areaSelectionManager.Owner == this;
        // Only the top-left grows by one unit: frame (10,10,100,50) gives border (9,9,101,51),
        // whose right and bottom edges stay at 110 and 60.
        FrameBorderRect = FrameBorderVisible ? FrameRect with { X = FrameRect.X - 1, Y = FrameRect.Y - 1, Width = FrameRect.Width + 1, Height = FrameRect.Height + 1 } : FrameRect;
        CanResize = FrameBorderVisible && !stateManager.IsCapturing && stateManager.State
            is OverlayWindowState.Selected
            or OverlayWindowState.ResizingFrame
            or OverlayWindowState.DrawingToolSelected
            or OverlayWindowState.DrawingObject
            or OverlayWindowState.ReadyToMoveObject
            or OverlayWindowState.MovingObject
            or OverlayWindowState.ResizingObject
            or OverlayWindowState.EditingText;
        // Handles are hidden while a resize drag is running, though CanResize stays true.
        ResizeHandlesVisible = CanResize && stateManager.State != OverlayWindowState.ResizingFrame;
        FrameInnerAreaHitTestEnabledForMoving = FrameBorderVisible && !stateManager.IsCapturing && stateManager.State is
            OverlayWindowState.Selected
            or OverlayWindowState.MovingFrame
            or OverlayWindowState.ResizingFrame
            or OverlayWindowState.AdjustingFrame;
        // These calls must follow the FrameBorderRect assignment, since the position is measured
        // from it.
        UpdateFrameSizeBoxText();
        UpdateFrameSizeBoxPosition();
        // Unlike CanResize, the size box also shows during Selecting, so the size is visible while
        // drawing.
        FrameSizeBoxVisible = FrameBorderVisible && !stateManager.IsCapturing &&
                              stateManager.State is OverlayWindowState.Selected or OverlayWindowState.Selecting
                                  or OverlayWindowState.MovingFrame or OverlayWindowState.ResizingFrame
                                  or OverlayWindowState.AdjustingFrame
                                  or OverlayWindowState.DrawingToolSelected or OverlayWindowState.DrawingObject
                                  or OverlayWindowState.ReadyToMoveObject or OverlayWindowState.MovingObject
                                  or OverlayWindowState.ResizingObject or OverlayWindowState.EditingText;
        // The inner drawing area takes hits only when there is no background image and the state
        // counts as drawing.
        FrameInnerAreaHitTestEnabledForDrawing = BackgroundImage is null && stateManager.State.IsDrawing();
    }

    private void UpdateFrameSizeBoxText()
    {
        var pixelSize = areaSelectionManager.GetAreaInScreenCoordinates();

        // Shows the area size in screen coordinates, for example "1920 x 1080".
        FrameSizeBoxText = $"{pixelSize.Width} x {pixelSize.Height}";
    }

    private void UpdateFrameSizeBoxPosition()
    {
        // The box sits 3 units above the border. With border top 10 and box height 20 its top
        // would be -13, so it moves inside the frame at (left + 4, 14). MoveInsideRect then keeps
        // it in the window.
        var fbRect = new Rect(FrameBorderRect.Left, FrameBorderRect.Top - FrameSizeBoxObservedHeight - 3,
            FrameSizeBoxObservedWidth, FrameSizeBoxObservedHeight);

        if (fbRect.Top < 0)
        {
            fbRect.Location = new(FrameBorderRect.Left + 4, FrameBorderRect.Top + 4);
        }

        fbRect = fbRect.MoveInsideRect(GetBoundingRect());

        FrameSizeBoxLeft = fbRect.Left;
        FrameSizeBoxTop = fbRect.Top;
    }

    private void UpdateFloatingObjectVisibility()
    {
        // The floating preview shows in Selected only before any area exists. In
        // DrawingToolSelected or EditingText it shows only over the drawing zone. The && binds
        // tighter than the second or, so the zone check applies to both of those states.
        FloatingObjectVisible = FloatingObject is not null && IsMouseOverWindow &&
                                ((stateManager.State == OverlayWindowState.Selected &&
                                  !areaSelectionManager.HasArea)
                                 || (stateManager.State is OverlayWindowState.DrawingToolSelected
                                         or OverlayWindowState.EditingText && IsMouseOverFloatingZone()));
    }

    private bool IsMouseOverFloatingZone()
    {
        // Walks up from the element directly under the mouse. When nothing is under it, the loop
        // is skipped and the result is false.
        var v = Mouse.DirectlyOver as DependencyObject;

        while (v is not null)
        {
            // Elements bound to the floating object are skipped. The first element bound to a
            // drawn object, or named DrawingCanvas or DarkArea, decides: a drawn object gives
            // false, either named surface gives true.
            if (v is FrameworkElement fe && fe.DataContext != FloatingObject && (fe.DataContext is VisualObjectVM ||
                                                                                 (!string.IsNullOrEmpty(fe.Name) &&
                                                                                  fe.Name.In("DrawingCanvas",
                                                                                      "DarkArea"))))
            {
                return fe.DataContext is not VisualObjectVM;
            }

            // Visuals are followed through the visual tree, other elements such as content
            // elements through the logical tree.
            v = v is Visual
                ? VisualTreeHelper.GetParent(v)
                : LogicalTreeHelper.GetParent(v);
        }

        return false;
    }

    //========================================= End Update VM Properties ========================================

    private Rect GetBoundingRect()
    {
        return new(0, 0, WindowObservedWidth, WindowObservedHeight);
    }

    partial void OnFloatingObjectChanged(FloatingObjectVM? value)
    {
        UpdateFloatingObjectVisibility();
        // Setting or clearing the floating object also switches the cursor, falling back to the
        // cross.
        Cursor = value?.FloatingCursor ?? Cursors.Cross;
    }

    partial void OnIsMouseOverWindowChanged(bool value)
    {
        UpdateFloatingObjectVisibility();
    }

    partial void OnFrameRectChanged(Rect value)
    {
        UpdateProperties();
    }

    partial void OnFrameSizeBoxObservedWidthChanged(double value)
    {
        // Only a width change repositions the box here; height changes affect the position at the
        // next UpdateProperties.
        UpdateFrameSizeBoxPosition();
    }
}
