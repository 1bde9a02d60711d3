/*
 * View model for a straight line between StartPoint and EndPoint. Drawing and handle resizing both
 * go through a two-point sizing behavior created at the start of the gesture, moving uses a
 * two-point moving behavior, and each gesture's end compares the points with the behavior's
 * initial ones to register a Move or Resize undo action. A line whose endpoints almost coincide
 * counts as empty.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace VelreTix
{
    public partial class LineObjectVM : ResizableObjectVM<LineHandle>
    {
        /// <summary>
        /// Created at the start of each gesture and read until its end, so Draw, Move and Resize
        /// assume the matching start ran first.
        /// </summary>
        private TwoPointObjectMovingBehavior movingBehavior;
        private TwoPointObjectSizingBehavior sizingBehavior;

        [ObservableProperty]
        public Point startPoint;

        [ObservableProperty]
        public Point endPoint;

        /// <summary>
        /// Uses an approximate comparison, so nearly coincident endpoints also count as empty.
        /// </summary>
        protected override bool IsEmpty => PointExtensions.AlmostEquals(StartPoint, EndPoint);

        public LineObjectVM(OverlayWindowVM overlayWindowVM, OverlayWindowStateManager stateManager,
            SelectionManager selectionManager, UndoManager undoManager, double lineThickness, Color color)
            : base(overlayWindowVM, stateManager, selectionManager, undoManager, lineThickness, color) { }

        /// <summary>
        /// Commands for the two endpoint handles; each starts a resize tagged with that handle.
        /// </summary>
        [RelayCommand]
        private void StartResizeFromStartHandle(MouseButtonEventArgs e) => StartResize(e, LineHandle.Start);

        [RelayCommand]
        private void StartResizeFromEndHandle(MouseButtonEventArgs e) => StartResize(e, LineHandle.End);

        protected override void StartDraw(Point mousePosition)
        {
            StartPoint = mousePosition;
            EndPoint = mousePosition;
            // Drawing is treated as dragging the End handle of a zero-length line placed at the
            // click.
            sizingBehavior = new TwoPointObjectSizingBehavior(StartPoint, EndPoint, LineHandle.End, mousePosition);
        }

        /// <summary>
        /// Only Shift with no other modifier is passed as the constraint flag to the sizing
        /// behavior.
        /// </summary>
        protected override void Draw(Point mousePosition)
        {
            (StartPoint, EndPoint) = sizingBehavior.ProcessMouseMove(mousePosition, Keyboard.Modifiers == ModifierKeys.Shift);
        }

        protected override void StartMove(Point mousePosition)
        {
            movingBehavior = new TwoPointObjectMovingBehavior(StartPoint, EndPoint, mousePosition);
        }

        protected override void Move(Point mousePosition)
        {
            (StartPoint, EndPoint) = movingBehavior.ProcessMouseMove(mousePosition);
        }

        protected override void EndMove()
        {
            Point initialStartPoint = movingBehavior.InitialStartPoint;
            Point initialEndPoint = movingBehavior.InitialEndPoint;
            var newStartPoint = StartPoint;
            var newEndPoint = EndPoint;
            // Undo is recorded only when a point actually moved; the move state includes z-index,
            // unlike the resize state below.
            if (newStartPoint != initialStartPoint || newEndPoint != initialEndPoint)
            {
                undoManager.RegisterAction(new ChangeObjectStateAction<LineObjectVM, (Point startPoint, Point endPoint, int zIndex)>(
                    UndoActionKind.Move, this,
                    (initialStartPoint, initialEndPoint, oldZIndex), (newStartPoint, newEndPoint, newZIndex), (obj, state) =>
                    {
                        (obj.StartPoint, obj.EndPoint) = (state.startPoint, state.endPoint);
                        obj.SetZIndex(state.zIndex);
                    }));
            }
        }

        /// <summary>
        /// Both points collapse to the mouse, so a floating line counts as empty until drawn.
        /// </summary>
        protected override void MoveInFloatingMode(Point mousePosition)
        {
            StartPoint = mousePosition;
            EndPoint = mousePosition;
        }

        /// <summary>
        /// Same behavior type as drawing, but starting from the grabbed handle and the current
        /// points.
        /// </summary>
        protected override void StartResize(Point mousePosition, LineHandle lineHandle)
        {
            sizingBehavior = new TwoPointObjectSizingBehavior(StartPoint, EndPoint, lineHandle, mousePosition);
        }

        protected override void Resize(Point mousePosition)
        {
            (StartPoint, EndPoint) = sizingBehavior.ProcessMouseMove(mousePosition, Keyboard.Modifiers == ModifierKeys.Shift);
        }

        protected override void EndResize()
        {
            Point initialStartPoint = sizingBehavior.InitialStartPoint;
            Point initialEndPoint = sizingBehavior.InitialEndPoint;
            var newStartPoint = StartPoint;
            var newEndPoint = EndPoint;
            // Resize undo stores only the two points and leaves the z-index as is.
            if (newStartPoint != initialStartPoint || newEndPoint != initialEndPoint)
            {
                undoManager.RegisterAction(new ChangeObjectStateAction<LineObjectVM, (Point startPoint, Point endPoint)>(UndoActionKind.Resize, this,
                    (sizingBehavior.InitialStartPoint, sizingBehavior.InitialEndPoint), (StartPoint, EndPoint), (obj, state) =>
                    {
                        (obj.StartPoint, obj.EndPoint) = (state.startPoint, state.endPoint);
                    }));
            }
        }
    }
}
