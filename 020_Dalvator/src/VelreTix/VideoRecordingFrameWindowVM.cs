/*
 * Lets the user drag out, move and resize a rectangular recording frame over a window with the
 * mouse, and reports that frame in screen pixels. The mouse commands move State between Selected,
 * Selecting, MovingFrame, the eight ResizingFrame states, Canceling and Canceled, and MouseMove
 * rewrites FrameRect according to the current state. Each change of FrameRect runs
 * OnFrameRectChanged, which recomputes the edge values, border hit rectangles, handle squares and
 * size label. OnStateChanged only refreshes handle and label visibility. FrameRect's Right and
 * Bottom are treated as the last covered pixel, so one is added wherever an extent or an exclusive
 * edge is needed, and all points are relative to the visual given to the constructor.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Point = System.Windows.Point;

namespace VelreTix
{
    public partial class VideoRecordingFrameWindowVM : ObservableObject
    {
        /// <summary>
        /// Minimum frame extent applied after a drag-select, converted to screen units by
        /// ValueToScreen. The resize clamps separately keep Right minus Left (and Bottom minus Top)
        /// at 31 or more, which with inclusive edges also spans 32 units.
        /// </summary>
        private const double MinFrameSize = 32;
        /// <summary>
        /// Offset that starts the top, bottom, left and right hit strips just past the 7-unit
        /// corner rectangles; also the starting side length of the handle squares.
        /// </summary>
        private const double FrameBorderThickness = 7;

        /// <summary>
        /// Current interaction mode; every mouse command checks it before acting, and
        /// OnStateChanged refreshes handle and label visibility.
        /// </summary>
        [ObservableProperty] private VideoRecordingFrameWindowState state;
        /// <summary>
        /// Starts as Rect.Empty so the constructor's assignment of default(Rect) counts as a change
        /// and runs OnFrameRectChanged once.
        /// </summary>
        [ObservableProperty] private Rect frameRect = Rect.Empty;

        /// <summary>
        /// Window size as set from outside; the last pixel of the window is at these values minus
        /// one, which is why the clamps use WindowObservedWidth - 1 and WindowObservedHeight - 1.
        /// </summary>
        [ObservableProperty] private double windowObservedWidth;
        [ObservableProperty] private double windowObservedHeight;

        [ObservableProperty] private double frameLeft;
        [ObservableProperty] private double frameTop;
        [ObservableProperty] private double frameRight;
        [ObservableProperty] private double frameBottom;
        /// <summary>
        /// Right and Bottom are inclusive, so a frame from Left 10 to Right 109 spans 100 units and
        /// exposes 100 here.
        /// </summary>
        [ObservableProperty] private double frameWidthPlusOne;
        [ObservableProperty] private double frameHeightPlusOne;
        [ObservableProperty] private Visibility frameVisibility;
        [ObservableProperty] private Rect frameBorderTopLeftRect;
        [ObservableProperty] private Rect frameBorderTopRect;
        [ObservableProperty] private Rect frameBorderTopRightRect;
        [ObservableProperty] private Rect frameBorderRightRect;
        [ObservableProperty] private Rect frameBorderBottomRightRect;
        [ObservableProperty] private Rect frameBorderBottomRect;
        [ObservableProperty] private Rect frameBorderBottomLeftRect;
        [ObservableProperty] private Rect frameBorderLeftRect;
        /// <summary>
        /// Hidden until State is Selected and the frame has a positive width and height.
        /// </summary>
        [ObservableProperty] private Visibility frameSquareVisibility = Visibility.Collapsed;
        /// <summary>
        /// Side length of each handle square; the square coordinates below are computed from it in
        /// OnFrameRectChanged.
        /// </summary>
        [ObservableProperty] public double frameSquareSize = FrameBorderThickness;
        [ObservableProperty] public double frameSquareTopLeftX;
        [ObservableProperty] public double frameSquareTopLeftY;
        [ObservableProperty] public double frameSquareTopX;
        [ObservableProperty] public double frameSquareTopY;
        [ObservableProperty] public double frameSquareTopRightX;
        [ObservableProperty] public double frameSquareTopRightY;
        [ObservableProperty] public double frameSquareRightX;
        [ObservableProperty] public double frameSquareRightY;
        [ObservableProperty] public double frameSquareBottomRightX;
        [ObservableProperty] public double frameSquareBottomRightY;
        [ObservableProperty] public double frameSquareBottomX;
        [ObservableProperty] public double frameSquareBottomY;
        [ObservableProperty] public double frameSquareBottomLeftX;
        [ObservableProperty] public double frameSquareBottomLeftY;
        [ObservableProperty] public double frameSquareLeftX;
        [ObservableProperty] public double frameSquareLeftY;
        /// <summary>
        /// Frame size in screen pixels; the observed width and height come back from the view and
        /// are used to keep the label inside the window.
        /// </summary>
        [ObservableProperty] private string frameSizeBoxText;
        [ObservableProperty] private double frameSizeBoxLeft;
        [ObservableProperty] private double frameSizeBoxTop;
        [ObservableProperty] private double frameSizeBoxObservedWidth;
        [ObservableProperty] private double frameSizeBoxObservedHeight;
        [ObservableProperty] private Visibility frameSizeBoxVisibility;
    }

    public partial class VideoRecordingFrameWindowVM
    {
        /// <summary>
        /// Reference for all point conversions: mouse positions are transformed into its
        /// coordinates, and PointToScreen and PointFromScreen are called on it.
        /// </summary>
        private readonly Visual visual;

        public VideoRecordingFrameWindowVM(Visual visual)
        {
            this.visual = visual;
            // Differs from the initial Rect.Empty, so every derived frame property is computed
            // here for a zero-size frame at the origin.
            FrameRect = default(Rect);
        }

        /// <summary>
        /// Recomputes handle visibility because it depends on both State and FrameRect;
        /// OnFrameRectChanged repeats the same test for the other half.
        /// </summary>
        partial void OnStateChanged(VideoRecordingFrameWindowState value)
        {
            FrameSquareVisibility = State == VideoRecordingFrameWindowState.Selected && FrameRect.Width > 0 && FrameRect.Height > 0
                ? Visibility.Visible
                : Visibility.Collapsed;

            // Only Recording hides the label here; leaving Recording does not show it again until
            // FrameRect next changes.
            if (value == VideoRecordingFrameWindowState.Recording)
                FrameSizeBoxVisibility = Visibility.Collapsed;
        }

        partial void OnFrameRectChanged(Rect value)
        {
            FrameTop = value.Top;
            FrameLeft = value.Left;
            FrameRight = value.Right;
            FrameBottom = value.Bottom;
            FrameHeightPlusOne = value.Height + 1;
            FrameWidthPlusOne = value.Width + 1;

            // While Selecting the frame is shown even at zero size; otherwise it needs a positive
            // width and height. State is read as it is when FrameRect changes, so ordering State
            // and FrameRect assignments matters.
            FrameVisibility = State == VideoRecordingFrameWindowState.Selecting || (value.Width > 0 && value.Height > 0) ? Visibility.Visible : Visibility.Collapsed;
            // Corner hit rectangles are 7 units square, starting 3 units before the corner, so
            // they straddle the edge. With Left 10, the top-left rectangle spans X 7 to 14.
            FrameBorderTopLeftRect = new Rect(value.Left - 3, value.Top - 3, 7, 7);
            // The strip starts at Left + 4, where the corner rectangle ends, and is Width - 7
            // wide, so it stops at Right - 3, where the next corner starts. With Left 10 and Width
            // 50 it spans 14 to 57. Max keeps the width from going negative for frames narrower
            // than 7.
            FrameBorderTopRect = new Rect(value.Left + FrameBorderThickness - 3, value.Top - 3, Math.Max(value.Width - 2 * 3.5, 0), 7);
            FrameBorderTopRightRect = new Rect(value.Right - 3, value.Top - 3, 7, 7);
            FrameBorderRightRect = new Rect(value.Right - 3, value.Top + FrameBorderThickness - 3, 7, Math.Max(value.Height - 2 * 3.5, 0));
            FrameBorderBottomRightRect = new Rect(value.Right - 3, value.Bottom - 3, 7, 7);
            FrameBorderBottomRect = new Rect(value.Left + FrameBorderThickness - 3, value.Bottom - 3, Math.Max(value.Width - 2 * 3.5, 0), 7);
            FrameBorderBottomLeftRect = new Rect(value.Left - 3, value.Bottom - 3, 7, 7);
            FrameBorderLeftRect = new Rect(value.Left - 3, value.Top + FrameBorderThickness - 3, 7, Math.Max(value.Height - 2 * 3.5, 0));

            FrameSquareVisibility = State == VideoRecordingFrameWindowState.Selected && FrameRect.Width > 0 && FrameRect.Height > 0
                ? Visibility.Visible
                : Visibility.Collapsed;

            // Half of the square size minus the centre pixel; with size 7, d is 3, so a corner
            // square spans from 3 units before the edge to 3 after.
            var d = (FrameSquareSize - 1) / 2;
            FrameSquareTopLeftX = value.Left - d;
            FrameSquareTopLeftY = value.Top - d;
            // Centres the middle squares on the side: with Left 10, Width 50 and size 7, X is 31.5
            // and the square's centre is at 35.
            FrameSquareTopX = value.Left + (value.Width - FrameSquareSize) / 2;
            FrameSquareTopY = value.Top - d;
            FrameSquareTopRightX = value.Right - d;
            FrameSquareTopRightY = value.Top - d;
            FrameSquareRightX = value.Right - d;
            FrameSquareRightY = value.Top + (value.Height - FrameSquareSize) / 2;
            FrameSquareBottomRightX = value.Right - d;
            FrameSquareBottomRightY = value.Bottom - d;
            FrameSquareBottomX = value.Left + (value.Width - FrameSquareSize) / 2;
            FrameSquareBottomY = value.Bottom - d;
            FrameSquareBottomLeftX = value.Left - d;
            FrameSquareBottomLeftY = value.Bottom - d;
            FrameSquareLeftX = value.Left - d;
            FrameSquareLeftY = value.Top + (value.Height - FrameSquareSize) / 2;

            // Text is set before the position is computed. When the new text changes the label's
            // width, an update of FrameSizeBoxObservedWidth runs the positioning again through
            // OnFrameSizeBoxObservedWidthChanged.
            UpdateFrameSizeBoxText();
            UpdateFrameSizeBoxPosition();

            // Computed after FrameVisibility so that a hidden frame also hides its label.
            FrameSizeBoxVisibility = FrameVisibility == Visibility.Visible && State != VideoRecordingFrameWindowState.Recording
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        /// <summary>
        /// Repositions the label when its measured width changes, such as after new size text; a
        /// change of height alone does not reposition it.
        /// </summary>
        partial void OnFrameSizeBoxObservedWidthChanged(double value) =>
            UpdateFrameSizeBoxPosition();
    }

    public partial class VideoRecordingFrameWindowVM
    {
        /// <summary>
        /// During Selecting this is the fixed anchor of the drag; while moving or resizing it is
        /// reset on every move so each delta is measured from the previous event.
        /// </summary>
        private Point mouseStartPoint;
        /// <summary>
        /// Last pointer position; EnsureFrameSizeNotLessThanMinimum reads it on release.
        /// </summary>
        private Point mouseEndPoint;
        /// <summary>
        /// Latches to true on the first move away from the press point and is reset only by the
        /// next press.
        /// </summary>
        private bool mouseMoved;
        /// <summary>
        /// Frame saved by SelectAllScreen so a second call can restore it.
        /// </summary>
        private Rect oldFrameRect;

        /// <summary>
        /// A left press is only acted on while Selected and starts a new selection at the press
        /// point. A right press enters Canceling from any state.
        /// </summary>
        [RelayCommand]
        private void MouseDown(MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && State == VideoRecordingFrameWindowState.Selected)
            {
                // Converts the position from the clicked element's coordinates into the reference
                // visual's coordinates.
                mouseStartPoint = (e.Source as Visual).TransformToAncestor(visual).Transform(e.GetPosition(e.Source as IInputElement));
                mouseEndPoint = mouseStartPoint;
                // Collapses the frame to a zero-size rectangle at the press point. State is still
                // Selected here, so FrameVisibility becomes Collapsed until the first move changes
                // FrameRect during Selecting.
                FrameRect = new Rect(mouseStartPoint, mouseEndPoint);
                mouseMoved = false;
                State = VideoRecordingFrameWindowState.Selecting;
            }
            else if (e.ChangedButton == MouseButton.Right)
            {
                State = VideoRecordingFrameWindowState.Canceling;
            }
        }

        /// <summary>
        /// Like the border handlers below, this only records the press point and picks a mode;
        /// MouseMove does the work and MouseUp returns to Selected.
        /// </summary>
        [RelayCommand]
        private void MouseDownInsideFrame(MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && State == VideoRecordingFrameWindowState.Selected)
            {
                mouseStartPoint = (e.Source as Visual).TransformToAncestor(visual).Transform(e.GetPosition(e.Source as IInputElement));
                State = VideoRecordingFrameWindowState.MovingFrame;
            }
        }

        /// <summary>
        /// The eight border handlers differ only in the resize state they enter, and each acts only
        /// on a left press while Selected.
        /// </summary>
        [RelayCommand]
        private void MouseDownFrameBorderTopLeft(MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && State == VideoRecordingFrameWindowState.Selected)
            {
                mouseStartPoint = (e.Source as Visual).TransformToAncestor(visual).Transform(e.GetPosition(e.Source as IInputElement));
                State = VideoRecordingFrameWindowState.ResizingFrameTopLeft;
            }
        }

        [RelayCommand]
        private void MouseDownFrameBorderTop(MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && State == VideoRecordingFrameWindowState.Selected)
            {
                mouseStartPoint = (e.Source as Visual).TransformToAncestor(visual).Transform(e.GetPosition(e.Source as IInputElement));
                State = VideoRecordingFrameWindowState.ResizingFrameTop;
            }
        }

        [RelayCommand]
        private void MouseDownFrameBorderTopRight(MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && State == VideoRecordingFrameWindowState.Selected)
            {
                mouseStartPoint = (e.Source as Visual).TransformToAncestor(visual).Transform(e.GetPosition(e.Source as IInputElement));
                State = VideoRecordingFrameWindowState.ResizingFrameTopRight;
            }
        }

        [RelayCommand]
        private void MouseDownFrameBorderRight(MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && State == VideoRecordingFrameWindowState.Selected)
            {
                mouseStartPoint = (e.Source as Visual).TransformToAncestor(visual).Transform(e.GetPosition(e.Source as IInputElement));
                State = VideoRecordingFrameWindowState.ResizingFrameRight;
            }
        }

        [RelayCommand]
        private void MouseDownFrameBorderBottomRight(MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && State == VideoRecordingFrameWindowState.Selected)
            {
                mouseStartPoint = (e.Source as Visual).TransformToAncestor(visual).Transform(e.GetPosition(e.Source as IInputElement));
                State = VideoRecordingFrameWindowState.ResizingFrameBottomRight;
            }
        }

        [RelayCommand]
        private void MouseDownFrameBorderBottom(MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && State == VideoRecordingFrameWindowState.Selected)
            {
                mouseStartPoint = (e.Source as Visual).TransformToAncestor(visual).Transform(e.GetPosition(e.Source as IInputElement));
                State = VideoRecordingFrameWindowState.ResizingFrameBottom;
            }
        }

        [RelayCommand]
        private void MouseDownFrameBorderBottomLeft(MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && State == VideoRecordingFrameWindowState.Selected)
            {
                mouseStartPoint = (e.Source as Visual).TransformToAncestor(visual).Transform(e.GetPosition(e.Source as IInputElement));
                State = VideoRecordingFrameWindowState.ResizingFrameBottomLeft;
            }
        }

        [RelayCommand]
        private void MouseDownFrameBorderLeft(MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && State == VideoRecordingFrameWindowState.Selected)
            {
                mouseStartPoint = (e.Source as Visual).TransformToAncestor(visual).Transform(e.GetPosition(e.Source as IInputElement));
                State = VideoRecordingFrameWindowState.ResizingFrameLeft;
            }
        }

        /// <summary>
        /// A left release ends any drag and returns to Selected; a right release sets Canceled
        /// whatever the state.
        /// </summary>
        [RelayCommand]
        private void MouseUp(MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                if (State == VideoRecordingFrameWindowState.Selecting)
                {
                    // A click without movement skips the minimum size, leaving a zero-size frame
                    // with hidden handles.
                    if (mouseMoved)
                        EnsureFrameSizeNotLessThanMinimum();
                    State = VideoRecordingFrameWindowState.Selected;
                }
                else if (State == VideoRecordingFrameWindowState.MovingFrame
                    || State == VideoRecordingFrameWindowState.ResizingFrameTopLeft
                    || State == VideoRecordingFrameWindowState.ResizingFrameTop
                    || State == VideoRecordingFrameWindowState.ResizingFrameTopRight
                    || State == VideoRecordingFrameWindowState.ResizingFrameRight
                    || State == VideoRecordingFrameWindowState.ResizingFrameBottomRight
                    || State == VideoRecordingFrameWindowState.ResizingFrameBottom
                    || State == VideoRecordingFrameWindowState.ResizingFrameBottomLeft
                    || State == VideoRecordingFrameWindowState.ResizingFrameLeft)
                    State = VideoRecordingFrameWindowState.Selected;
            }
            else if (e.ChangedButton == MouseButton.Right)
            {
                State = VideoRecordingFrameWindowState.Canceled;
            }
        }

        /// <summary>
        /// Outside the drag states a move changes nothing.
        /// </summary>
        [RelayCommand]
        private void MouseMove(MouseEventArgs e)
        {
            switch (State)
            {
                case VideoRecordingFrameWindowState.Selecting:
                    {
                        // Taken relative to the root rather than the reference visual.
                        mouseEndPoint = e.GetPosition(null);
                        if (mouseEndPoint != mouseStartPoint) mouseMoved = true;
                        if (mouseMoved)
                        {
                            // Keeps the end point on the window's last pixel so the frame cannot
                            // extend past it.
                            mouseEndPoint = WpfHelpers.MoveInsideRect(mouseEndPoint, GetWindowClickableRect());
                            // Rect built from two points normalises them, so dragging in any
                            // direction gives a positive size.
                            FrameRect = GetFrameRectFromMousePositions(mouseStartPoint, mouseEndPoint);
                        }
                        break;
                    }
                case VideoRecordingFrameWindowState.MovingFrame:
                    {
                        mouseEndPoint = e.GetPosition(null);
                        var newFrameRect = FrameRect;
                        // Applies the movement since the previous event, then slides the frame
                        // back inside the window. The start point is updated even when the clamp
                        // stopped the frame, so the frame does not jump when the pointer comes
                        // back.
                        newFrameRect.Offset(mouseEndPoint.X - mouseStartPoint.X, mouseEndPoint.Y - mouseStartPoint.Y);
                        newFrameRect = WpfHelpers.MoveInsideRect(newFrameRect, new Rect(0, 0, WindowObservedWidth - 1, WindowObservedHeight - 1));
                        mouseStartPoint = mouseEndPoint;
                        FrameRect = newFrameRect;
                        break;
                    }
                case VideoRecordingFrameWindowState.ResizingFrameTopLeft:
                    {
                        mouseEndPoint = e.GetPosition(null);
                        // Each edge is clamped between the window boundary and 31 units from the
                        // opposite edge. With Top 50, Bottom 200 and the pointer 180 down, Top
                        // would be 230 and is clamped to 169, leaving 32 inclusive rows.
                        var top = MathEx.Clamp(FrameRect.Top + (mouseEndPoint.Y - mouseStartPoint.Y), 0, FrameRect.Bottom - 31);
                        var left = MathEx.Clamp(FrameRect.Left + (mouseEndPoint.X - mouseStartPoint.X), 0, FrameRect.Right - 31);
                        mouseStartPoint = mouseEndPoint;
                        FrameRect = new Rect(new Point(left, top), FrameRect.BottomRight);
                        break;
                    }
                case VideoRecordingFrameWindowState.ResizingFrameTop:
                    {
                        mouseEndPoint = e.GetPosition(null);
                        var top = MathEx.Clamp(FrameRect.Top + (mouseEndPoint.Y - mouseStartPoint.Y), 0, FrameRect.Bottom - 31);
                        mouseStartPoint = mouseEndPoint;
                        FrameRect = new Rect(new Point(FrameRect.Left, top), FrameRect.BottomRight);
                        break;
                    }
                case VideoRecordingFrameWindowState.ResizingFrameTopRight:
                    {
                        mouseEndPoint = e.GetPosition(null);
                        var top = MathEx.Clamp(FrameRect.Top + (mouseEndPoint.Y - mouseStartPoint.Y), 0, FrameRect.Bottom - 31);
                        // Right edges are clamped between Left + 31 and the window's last column.
                        var right = MathEx.Clamp(FrameRect.Right + (mouseEndPoint.X - mouseStartPoint.X), FrameRect.Left + 31, WindowObservedWidth - 1);
                        mouseStartPoint = mouseEndPoint;
                        FrameRect = new Rect(new Point(FrameRect.Left, top), new Point(right, FrameRect.Bottom));
                        break;
                    }
                case VideoRecordingFrameWindowState.ResizingFrameRight:
                    {
                        mouseEndPoint = e.GetPosition(null);
                        var right = MathEx.Clamp(FrameRect.Right + (mouseEndPoint.X - mouseStartPoint.X), FrameRect.Left + 31, WindowObservedWidth - 1);
                        mouseStartPoint = mouseEndPoint;
                        FrameRect = new Rect(FrameRect.TopLeft, new Point(right, FrameRect.Bottom));
                        break;
                    }
                case VideoRecordingFrameWindowState.ResizingFrameBottomRight:
                    {
                        mouseEndPoint = e.GetPosition(null);
                        // Bottom edges are clamped between Top + 31 and the window's last row.
                        var bottom = MathEx.Clamp(FrameRect.Bottom + (mouseEndPoint.Y - mouseStartPoint.Y), FrameRect.Top + 31, WindowObservedHeight - 1);
                        var right = MathEx.Clamp(FrameRect.Right + (mouseEndPoint.X - mouseStartPoint.X), FrameRect.Left + 31, WindowObservedWidth - 1);
                        mouseStartPoint = mouseEndPoint;
                        FrameRect = new Rect(FrameRect.TopLeft, new Point(right, bottom));
                        break;
                    }
                case VideoRecordingFrameWindowState.ResizingFrameBottom:
                    {
                        mouseEndPoint = e.GetPosition(null);
                        var bottom = MathEx.Clamp(FrameRect.Bottom + (mouseEndPoint.Y - mouseStartPoint.Y), FrameRect.Top + 31, WindowObservedHeight - 1);
                        mouseStartPoint = mouseEndPoint;
                        FrameRect = new Rect(FrameRect.TopLeft, new Point(FrameRect.Right, bottom));
                        break;
                    }
                case VideoRecordingFrameWindowState.ResizingFrameBottomLeft:
                    {
                        mouseEndPoint = e.GetPosition(null);
                        var bottom = MathEx.Clamp(FrameRect.Bottom + (mouseEndPoint.Y - mouseStartPoint.Y), FrameRect.Top + 31, WindowObservedHeight - 1);
                        var left = MathEx.Clamp(FrameRect.Left + (mouseEndPoint.X - mouseStartPoint.X), 0, FrameRect.Right - 31);
                        mouseStartPoint = mouseEndPoint;
                        FrameRect = new Rect(new Point(left, FrameRect.Top), new Point(FrameRect.Right, bottom));
                        break;
                    }
                case VideoRecordingFrameWindowState.ResizingFrameLeft:
                    {
                        mouseEndPoint = e.GetPosition(null);
                        var left = MathEx.Clamp(FrameRect.Left + (mouseEndPoint.X - mouseStartPoint.X), 0, FrameRect.Right - 31);
                        mouseStartPoint = mouseEndPoint;
                        FrameRect = new Rect(new Point(left, FrameRect.Top), FrameRect.BottomRight);
                        break;
                    }
            }
        }

        /// <summary>
        /// A left double-click toggles whole-window selection and marks the event handled.
        /// </summary>
        [RelayCommand]
        private void MouseDoubleClick(MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                SelectAllScreen();
                e.Handled = true;
            }
        }
    }

    public partial class VideoRecordingFrameWindowVM
    {
        /// <summary>
        /// Toggles between the whole window and the previous frame. If the frame is not already the
        /// whole window, it is saved and replaced. Otherwise the saved frame is restored only if it
        /// had a positive size, and the saved value is cleared, so a third call selects the whole
        /// window again.
        /// </summary>
        [RelayCommand]
        public void SelectAllScreen()
        {
            var rect = new Rect(0, 0, WindowObservedWidth - 1, WindowObservedHeight - 1);

            if (FrameRect != rect)
            {
                // Passes through Selecting so FrameVisibility is computed as Visible during the
                // change, and the return to Selected runs OnStateChanged to show the handles.
                State = VideoRecordingFrameWindowState.Selecting;
                oldFrameRect = FrameRect;
                FrameRect = rect;
                State = VideoRecordingFrameWindowState.Selected;
            }
            else if (oldFrameRect.Width > 0 && oldFrameRect.Height > 0)
            {
                State = VideoRecordingFrameWindowState.Selecting;
                FrameRect = oldFrameRect;
                oldFrameRect = default(Rect);
                State = VideoRecordingFrameWindowState.Selected;
            }
        }

        /// <summary>
        /// Ends the selection by setting Canceled directly, without the Canceling step a right
        /// press goes through.
        /// </summary>
        [RelayCommand]
        private void CancelSelection()
        {
            State = VideoRecordingFrameWindowState.Canceled;
        }
    }

    public partial class VideoRecordingFrameWindowVM
    {
        /// <summary>
        /// Returns the frame as a screen-pixel rectangle with exclusive right and bottom edges, or
        /// an empty rectangle when the visual has no PresentationSource, because PointToScreen
        /// needs one.
        /// </summary>
        public Rectangle GetRecordingAreaInScreenCoordinates()
        {
            if (PresentationSource.FromVisual(visual) == null)
                return new Rectangle();
            var topLeft = FrameRect.TopLeft;
            var bottomRight = FrameRect.BottomRight;
            // Makes the bottom-right corner exclusive before conversion.
            bottomRight.Offset(1, 1);
            topLeft = visual.PointToScreen(topLeft);
            bottomRight = visual.PointToScreen(bottomRight);
            // Each corner is rounded separately and the size is taken as their difference. At
            // scale 1 with the window at the screen origin, a frame from (10,20) to (109,69) gives
            // Rectangle(10, 20, 100, 50).
            var a = new Point((int)Math.Round(topLeft.X), (int)Math.Round(topLeft.Y));
            var b = new Point((int)Math.Round(bottomRight.X), (int)Math.Round(bottomRight.Y));
            return new Rectangle((int)a.X, (int)a.Y, (int)(b.X - a.X), (int)(b.Y - a.Y));
        }

        /// <summary>
        /// Measures through the screen conversion, so the label shows physical pixels and reads 0 x
        /// 0 before the visual is connected.
        /// </summary>
        private void UpdateFrameSizeBoxText()
        {
            var boundsAreaInScreen = GetRecordingAreaInScreenCoordinates();
            FrameSizeBoxText = $"{boundsAreaInScreen.Width} x {boundsAreaInScreen.Height}";
        }

        /// <summary>
        /// Prefers 3 units above the frame, aligned with its left edge. If that would start above
        /// the window, it moves inside the frame 4 units from the top-left corner, then is slid to
        /// fit inside the window.
        /// </summary>
        private void UpdateFrameSizeBoxPosition()
        {
            var rect = new Rect(FrameLeft, FrameTop - FrameSizeBoxObservedHeight - 3, FrameSizeBoxObservedWidth, FrameSizeBoxObservedHeight);
            if (rect.Top < 0)
                rect.Location = new Point(FrameLeft + 4, FrameTop + 4);
            rect = WpfHelpers.MoveInsideRect(rect, new Rect(0, 0, WindowObservedWidth, WindowObservedHeight));
            FrameSizeBoxLeft = rect.Left;
            FrameSizeBoxTop = rect.Top;
        }

        /// <summary>
        /// Adjusts the inclusive bottom-right corner so that adding one unit later lands exactly
        /// one screen pixel past it. At scale 1.5 with no offset, X 100 becomes screen 150, then
        /// 151, then 100.667 and 99.667; GetRecordingAreaInScreenCoordinates then adds 1 and gets
        /// 151. At scale 1 the point is unchanged.
        /// </summary>
        private Rect GetFrameRectFromMousePositions(Point p1, Point p2)
        {
            var rect = new Rect(p1, p2);
            var p = visual.PointToScreen(rect.BottomRight);
            p.Offset(1, 1);
            p = visual.PointFromScreen(p);
            p.Offset(-1, -1);
            return new Rect(rect.TopLeft, p);
        }

        /// <summary>
        /// Runs in screen units after a drag. Each axis shorter than the minimum is lengthened in
        /// the direction of the drag, then the rectangle is slid inside the window so growth near
        /// an edge does not leave it.
        /// </summary>
        private void EnsureFrameSizeNotLessThanMinimum()
        {
            // One is subtracted because the end point is an inclusive edge, so a gap of min minus
            // one spans min pixels.
            var minFrameSizeInScreen = WpfHelpers.ValueToScreen(visual, MinFrameSize) - 1;
            var startPoint = visual.PointToScreen(mouseStartPoint);
            var endPoint = visual.PointToScreen(mouseEndPoint);

            if (Math.Abs(endPoint.X - startPoint.X) < minFrameSizeInScreen)
            {
                // Puts the end point exactly minimum units from the start on the dragged side.
                // With start 100, end 110 and minimum 31 it becomes 131; with end 90 it becomes
                // 69.
                if (endPoint.X >= startPoint.X)
                    endPoint.Offset(minFrameSizeInScreen + startPoint.X - endPoint.X, 0);
                else
                    endPoint.Offset(-minFrameSizeInScreen + startPoint.X - endPoint.X, 0);
            }
            if (Math.Abs(endPoint.Y - startPoint.Y) < minFrameSizeInScreen)
            {
                if (endPoint.Y >= startPoint.Y)
                    endPoint.Offset(0, minFrameSizeInScreen + startPoint.Y - endPoint.Y);
                else
                    endPoint.Offset(0, -minFrameSizeInScreen + startPoint.Y - endPoint.Y);
            }

            // The result passes through GetFrameRectFromMousePositions so its bottom-right follows
            // the same pixel adjustment as a live drag.
            var frameRect = WpfHelpers.MoveInsideRect(new Rect(startPoint, endPoint), GetScreenRectMinusOne());
            FrameRect = GetFrameRectFromMousePositions(visual.PointFromScreen(frameRect.TopLeft), visual.PointFromScreen(frameRect.BottomRight));
        }

        /// <summary>
        /// Window bounds in screen coordinates, from its top-left corner to its exclusive
        /// bottom-right corner.
        /// </summary>
        private Rect GetScreenRect() =>
            new Rect(
                visual.PointToScreen(new Point(0, 0)),
                visual.PointToScreen(new Point(WindowObservedWidth, WindowObservedHeight))
                );

        /// <summary>
        /// Shrinks by one screen unit so the bottom-right becomes the window's last pixel, matching
        /// the inclusive frame edges.
        /// </summary>
        private Rect GetScreenRectMinusOne()
        {
            var r = GetScreenRect();
            r.Width -= 1;
            r.Height -= 1;
            return r;
        }

        /// <summary>
        /// The clamp area for live drags: from the window origin to one screen pixel before the
        /// bottom-right corner, converted back to the visual's units so it lands on the last whole
        /// pixel at any scale.
        /// </summary>
        private Rect GetWindowClickableRect()
        {
            var point = visual.PointToScreen(new Point(WindowObservedWidth, WindowObservedHeight));
            point.Offset(-1, -1);
            return new Rect(new Point(0, 0), visual.PointFromScreen(point));
        }
    }
}
