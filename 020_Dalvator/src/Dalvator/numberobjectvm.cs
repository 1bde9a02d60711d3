/*
 * View model for a number object placed by its Center. Drawing sets Center at the click, moving
 * goes through a one-point moving behavior, and floating mode makes Center follow the mouse.
 * Changes to Center or LineThickness recompute radius, stroke, font size and bounding box, and a
 * finished move that changed Center is recorded for undo.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Common;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Dalvator
{
    public partial class NumberObjectVM : VisualObjectVM
    {
        /// <summary>
        /// Created on each StartMove and read by Move and EndMove, so those rely on StartMove
        /// having run first.
        /// </summary>
        private OnePointObjectMovingBehavior movingBehavior;

        [ObservableProperty]
        private Rect boundingRectangle;

        [ObservableProperty]
        private Point center;

        [ObservableProperty]
        private double radius;

        [ObservableProperty]
        private double strokeThickness;

        [ObservableProperty]
        private int number;

        [ObservableProperty]
        private double fontSize;

        public NumberObjectVM(OverlayWindowVM overlayWindowVM, OverlayWindowStateManager stateManager,
            SelectionManager selectionManager, UndoManager undoManager, double lineThickness, Color color, int number)
            : base(overlayWindowVM, stateManager, selectionManager, undoManager, lineThickness, color)
        {
            Number = number;
            // No floating cursor is shown, since in floating mode the object itself follows the
            // mouse through MoveInFloatingMode.
            FloatingCursor = Cursors.None;

            PropertyChanged += OnPropertyChanged;
        }

        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Derived sizes are recomputed only on these two changes, so until one is raised they
            // keep their default zero values.
            if (e.PropertyName.In(nameof(Center), nameof(LineThickness)))
            {
                UpdateProperties();
            }
        }

        public override void RescaleCoordinates(double factor) => Center = Center.Scale(factor);

        protected override void StartDraw(Point mousePosition) => Center = mousePosition;

        protected override void StartMove(Point mousePosition)
        {
            movingBehavior = new OnePointObjectMovingBehavior(Center, mousePosition);
        }

        protected override void Move(Point mousePosition)
        {
            Center = movingBehavior.ProcessMouseMove(mousePosition);
        }

        protected override void EndMove()
        {
            Point initialPoint = movingBehavior.InitialPoint;
            Point newPoint = Center;

            // A click without movement leaves Center unchanged and records no undo step.
            if (newPoint != initialPoint)
            {
                // The undo state pairs the point with the z-index; the static callback scales only
                // the point when recorded coordinates are rescaled.
                undoManager.RegisterAction(new ChangeObjectStateAction<NumberObjectVM, (Point point, int zIndex)>(
                    UndoActionKind.Move, this,
                    (initialPoint, oldZIndex), (newPoint, newZIndex), (obj, state) =>
                    {
                        obj.Center = state.point;
                        obj.SetZIndex(state.zIndex);
                    },
                    mergeEnabled: false,
                    static (state, factor) => (state.point.Scale(factor), state.zIndex)));
            }
        }

        protected override void MoveInFloatingMode(Point mousePosition) => Center = mousePosition;

        private void UpdateProperties()
        {
            // Example: LineThickness 30 gives Radius 38, StrokeThickness 12 and FontSize 40; with
            // Center (110,60) the box starts at (66,16) and is 88 by 88, covering the stroke's
            // outer half.
            Radius = LineThickness + 8;
            StrokeThickness = LineThickness / 3 + 2;
            FontSize = LineThickness + 10;
            BoundingRectangle = new Rect(Center.X - Radius - StrokeThickness / 2,
                Center.Y - Radius - StrokeThickness / 2, Radius * 2 + StrokeThickness, Radius * 2 + StrokeThickness);
        }

        protected override void UpdateCursor()
        {
            // While drawing, an arrow cursor replaces whatever the base class would choose.
            if (stateManager.State == OverlayWindowState.DrawingObject)
            {
                Cursor = Cursors.Arrow;
                return;
            }

            base.UpdateCursor();
        }
    }
}
