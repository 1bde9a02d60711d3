/*
 * Implements a rectangle shape whose whole state is the Rect property. Drawing starts as a
 * zero-size rectangle at the press point and grows from its bottom-right handle. Moving and
 * resizing each send mouse positions through a behavior created in the matching start call. The
 * end calls compare the result with that behavior's InitialRect and record one undo step only when
 * something changed.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Dalvator
{
    public partial class RectangleObjectVM : ResizableObjectVM<RectHandle>
    {
        [ObservableProperty] private Rect rect;
        private RectBoundObjectMovingBehavior movingBehavior;
        private RectBoundObjectSizingBehavior sizingBehavior;
        /// <summary>
        /// A click with no drag leaves a 0×0 rectangle, which counts as empty.
        /// </summary>
        protected override bool IsEmpty => Rect.Size.AlmostEquals(new());

        public RectangleObjectVM(OverlayWindowVM overlayWindowVM, OverlayWindowStateManager stateManager, SelectionManager selectionManager, UndoManager undoManager, double lineThickness, Color color)
            : base(overlayWindowVM, stateManager, selectionManager, undoManager, lineThickness, color) { }

        /// <summary>
        /// Each handle's generated command passes the mouse event and its own RectHandle to
        /// StartResize.
        /// </summary>
        [RelayCommand] private void StartResizeTopLeft(MouseButtonEventArgs e) => StartResize(e, RectHandle.TopLeft);
        [RelayCommand] private void StartResizeTop(MouseButtonEventArgs e) => StartResize(e, RectHandle.Top);
        [RelayCommand] private void StartResizeTopRight(MouseButtonEventArgs e) => StartResize(e, RectHandle.TopRight);
        [RelayCommand] private void StartResizeRight(MouseButtonEventArgs e) => StartResize(e, RectHandle.Right);
        [RelayCommand] private void StartResizeBottomRight(MouseButtonEventArgs e) => StartResize(e, RectHandle.BottomRight);
        [RelayCommand] private void StartResizeBottom(MouseButtonEventArgs e) => StartResize(e, RectHandle.Bottom);
        [RelayCommand] private void StartResizeBottomLeft(MouseButtonEventArgs e) => StartResize(e, RectHandle.BottomLeft);
        [RelayCommand] private void StartResizeLeft(MouseButtonEventArgs e) => StartResize(e, RectHandle.Left);

        public override void RescaleCoordinates(double factor)
        {
            // Rect is a value type, so it is copied, scaled and assigned back; the assignment also
            // raises the change notification. Scale multiplies position and size. Example:
            // (10,10,200,100) scaled by 2 becomes (20,20,400,200).
            Rect r = Rect;
            r.Scale(factor, factor);
            Rect = r;
        }

        protected override void StartDraw(Point mousePosition)
        {
            Rect = new(mousePosition, mousePosition);
            // A new drawing always grows from the bottom-right handle, with the press point as the
            // fixed corner.
            sizingBehavior = new RectBoundObjectSizingBehavior(Rect, RectHandle.BottomRight, mousePosition);
        }

        protected override void Draw(Point mousePosition)
        {
            // Shift is passed to the behavior, which decides how the rectangle is constrained.
            Rect = sizingBehavior.ProcessMouseMove(mousePosition, Keyboard.Modifiers == ModifierKeys.Shift);
        }

        protected override void StartMove(Point mousePosition)
        {
            movingBehavior = new RectBoundObjectMovingBehavior(Rect, mousePosition);
        }

        protected override void Move(Point mousePosition)
        {
            Rect = movingBehavior.ProcessMouseMove(mousePosition);
        }

        protected override void EndMove()
        {
            if (Rect != movingBehavior.InitialRect)
            {
                // Unlike the pencil's offsets, these states are absolute rectangles paired with
                // the z-index. The scaling delegate changes the rect inside its own copy of the
                // tuple and returns that copy.
                undoManager.RegisterAction(new ChangeObjectStateAction<RectangleObjectVM, (Rect rect, int zIndex)>(
                    UndoActionKind.Move,
                    this,
                    (movingBehavior.InitialRect, oldZIndex),
                    (Rect, newZIndex),
                    static (obj, state) =>
                    {
                        obj.Rect = state.rect;
                        obj.SetZIndex(state.zIndex);
                    },
                    mergeEnabled: false,
                    static (state, factor) =>
                    {
                        state.rect.Scale(factor, factor);
                        return state;
                    }));
            }
        }

        protected override void MoveInFloatingMode(Point mousePosition)
        {
            // While floating, the rectangle is a zero-size point that follows the mouse.
            Rect = new(mousePosition, mousePosition);
        }

        protected override void StartResize(Point mousePosition, RectHandle rectHandle)
        {
            sizingBehavior = new RectBoundObjectSizingBehavior(Rect, rectHandle, mousePosition);
        }

        protected override void Resize(Point mousePosition)
        {
            Rect = sizingBehavior.ProcessMouseMove(mousePosition, Keyboard.Modifiers == ModifierKeys.Shift);
        }

        protected override void  EndResize()
        {
            // Resize undo stores only the rectangle; the z-index is not part of this state.
            if (Rect != sizingBehavior.InitialRect)
            {
                undoManager.RegisterAction(new ChangeObjectStateAction<RectangleObjectVM, Rect>(
                    UndoActionKind.Resize,
                    this,
                    sizingBehavior.InitialRect,
                    Rect,
                    static (obj, state) => obj.Rect = state,
                    mergeEnabled: false,
                    static (state, factor) =>
                    {
                        state.Scale(factor, factor);
                        return state;
                    }));
            }
        }
    }
}
