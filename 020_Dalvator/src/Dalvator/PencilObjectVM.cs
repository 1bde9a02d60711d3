/*
 * Represents a freehand stroke. While drawing, each mouse move appends a point, which the drawing
 * behavior may adjust when Shift is held, and the geometry is rebuilt as straight segments.
 * EndDraw turns on smoothing, which rebuilds the path by dropping close points, running one
 * Chaikin pass and converting the result to Bezier segments. UpdateProperties is the one step that
 * keeps Geometry and BoundingRectangle matched to the point list, and the bounds include the
 * stroke width through a cached round-capped pen. A move drag changes only MoveTransform until
 * EndMove, which adds the offset to the points, resets the transform and records an undo step.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Windows.Threading;

namespace Dalvator
{
    public partial class PencilObjectVM : VisualObjectVM
    {
        /// <summary>
        /// Stroke vertices. Geometry and BoundingRectangle are derived from them only when
        /// UpdateProperties runs, so any direct edit, such as the design factory's, must be
        /// followed by that call.
        /// </summary>
        internal readonly List<Point> points = new();

        /// <summary>
        /// Stays false while drawing so the live stroke follows the raw points; EndDraw sets it to
        /// true.
        /// </summary>
        internal bool smoothingEnabled = false;

        /// <summary>
        /// Offset shown during a move drag. It is zero at other times because EndMove adds it to
        /// the points and then clears it.
        /// </summary>
        public TranslateTransform MoveTransform { get; } = new();
        private MultiPointObjectDrawingBehavior drawingBehavior;
        private RectBoundObjectMovingBehavior movingBehavior;
        [ObservableProperty] private Geometry geometry;
        [ObservableProperty] private Rect boundingRectangle;

        // For thickness != linewidth and caching stuff
        private Pen cachedPen;
        /// <summary>
        /// Thickness the cached pen was built with. GetPen compares it with EffectiveLineThickness
        /// to decide whether to build a new pen.
        /// </summary>
        private double cachedThickness = 0;

        public PencilObjectVM(OverlayWindowVM overlayWindowVM, OverlayWindowStateManager stateManager, SelectionManager selectionManager, UndoManager undoManager, double lineThickness, Color color)
            : base(overlayWindowVM, stateManager, selectionManager, undoManager, lineThickness, color)
        {
            PropertyChanged += OnPropertyChanged;
        }

        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The points are unchanged, so only the pen-dependent bounds are recomputed, not the
            // geometry.
            if (e.PropertyName == nameof(LineThickness))
            {
                // Pen change invalidates the render bounds
                UpdateBoundingRectangle();
            }
        }

        public override void RescaleCoordinates(double factor)
        {
            for (int i = 0; i < points.Count; i++)
            {
                points[i] = points[i].Scale(factor);
            }
            // The points were edited in place, so the derived geometry and bounds must be rebuilt.
            UpdateProperties();
        }

        protected override void StartDraw(Point mousePosition)
        {
            // Clearing first means a reused object starts a new stroke instead of extending the
            // old one.
            points.Clear();
            points.Add(mousePosition);
            UpdateProperties();
            // Draw depends on this behavior, which is anchored at the press point.
            drawingBehavior = new MultiPointObjectDrawingBehavior(mousePosition);
        }
        
        protected override void Draw(Point mousePosition)
        {
            // The behavior returns the point to record, which can differ from the raw mouse
            // position when Shift is held.
            points.Add(drawingBehavior.ProcessMouseMove(mousePosition, Keyboard.Modifiers == ModifierKeys.Shift));
            UpdateProperties();
        }

        protected override void EndDraw()
        {
            base.EndDraw();
            // From here on GetGeometry takes the smoothing path, so the finished stroke changes
            // from a polyline to a curve.
            smoothingEnabled = true;
            UpdateProperties();
        }

        protected override void StartMove(Point mousePosition)
        {
            movingBehavior = new RectBoundObjectMovingBehavior(BoundingRectangle, mousePosition);
        }

        protected override void Move(Point mousePosition)
        {
            // BoundingRectangle is not updated during the drag, so oldRect stays at the bounds
            // from StartMove and the difference is the total offset. Example: bounds X 10 and new
            // X 35 give MoveTransform.X 25.
            Rect oldRect = BoundingRectangle;
            Rect newRect = movingBehavior.ProcessMouseMove(mousePosition);
            MoveTransform.X = newRect.X - oldRect.X;
            MoveTransform.Y = newRect.Y - oldRect.Y;
        }

        protected override void EndMove()
        {
            Vector finalOffset = new(MoveTransform.X, MoveTransform.Y);

            ApplyOffsetToPoints(finalOffset);

            // Without this reset, the offset already added to the points would be shown a second
            // time by the transform.
            MoveTransform.X = 0;
            MoveTransform.Y = 0;
            UpdateProperties();
            // Synchronously invokes an empty action at Render priority, so queued dispatcher work
            // at that priority or higher runs before the undo step is recorded.
            ForceRender();

            // A drag that ends where it began records no undo step.
            if (finalOffset != default)
            {
                // The states hold relative offsets plus z-index. The first state carries
                // -finalOffset, which reverses the move; the second carries finalOffset, which
                // repeats it. The last delegate scales only the offset by a factor and leaves the
                // z-index unchanged.
                undoManager.RegisterAction(new ChangeObjectStateAction<PencilObjectVM, (Vector offset, int zIndex)>(
                    UndoActionKind.Move,
                    this,
                    (-finalOffset, oldZIndex),
                    (finalOffset, newZIndex),
                    static (obj, state) =>
                    {
                        obj.ApplyOffsetToPoints(state.offset);
                        obj.UpdateProperties();
                        obj.SetZIndex(state.zIndex);
                    },
                    mergeEnabled: false,
                    static (state, factor) => (state.offset * factor, state.zIndex)
                ));
            }
        }

        /// <summary>
        /// Only the first point follows the mouse; an empty list gets that point added.
        /// </summary>
        protected override void MoveInFloatingMode(Point mousePosition)
        {
            if (points.Count > 0)
            {
                points[0] = mousePosition;
            }
            else
            {
                points.Add(mousePosition);
            }
            UpdateProperties();
        }

        internal void UpdateProperties()
        {
            // Geometry must be set before the bounds are computed, because UpdateBoundingRectangle
            // reads it.
            Geometry = GetGeometry();
            UpdateBoundingRectangle();
        }

        protected void UpdateBoundingRectangle()
        {
            // These render bounds include the pen width and round caps, so they extend past the
            // points themselves.
            BoundingRectangle = Geometry.GetRenderBounds(GetPen());
        }

        private Geometry GetGeometry()
        {
            if (points.Count == 0)
            {
                return Geometry.Empty;
            }
            if (!smoothingEnabled)
            {
                // The first LineSegment goes to points[0] itself, which adds a zero-length segment
                // at the start.
                return new PathGeometry(
                [
                    new PathFigure(points[0], points.Select(x => new LineSegment(x, true)), false)
                ]);
            }
            else
            {
                // The pipeline drops points closer than 10 units, makes one Chaikin pass, then
                // builds Bezier segments that pass through every remaining point.
                return CatmullRomToBezierGeometry(ChaikinSmooth(FilterClosePoints(points, 10), 1));
            }
        }

        /// <summary>
        /// Keeps the first point and each later point that lies at least minDistance from the last
        /// kept point. Example: with min 10, (0,0),(4,0),(12,0),(15,0) becomes (0,0),(12,0),(15,0).
        /// The final gap can be shorter than minDistance.
        /// </summary>
        private static List<Point> FilterClosePoints(List<Point> points, double minDistance)
        {
            // A copy is returned here too, so callers never get the input list back.
            if (points.Count < 2)
                return points.ToList();

            var result = new List<Point> { points[0] };

            foreach (var pt in points.Skip(1))
            {
                // The distance is measured from the last kept point, not from the previous raw
                // point, so slow drags with many tiny steps still get thinned.
                if ((pt - result.Last()).Length >= minDistance)
                    result.Add(pt);
            }

            // Always add the last point
            if ((result.Last() - points.Last()).Length > 0.000001)
                result.Add(points.Last());

            // The result always has at least one point and ends at the input's last point within a
            // 1e-6 tolerance.
            return result;
        }

        /// <summary>
        /// Replaces each segment with points at one quarter and three quarters of its length,
        /// keeping both endpoints. Each pass turns n points into 2n. Example: (0,0),(12,0) becomes
        /// (0,0),(3,0),(9,0),(12,0).
        /// </summary>
        private static List<Point> ChaikinSmooth(List<Point> points, int iterations)
        {
            if (points.Count < 2)
                return points.ToList();

            for (int iter = 0; iter < iterations; ++iter)
            {
                var newPoints = new List<Point>();
                newPoints.Add(points.First()); // Always keep first point

                for (int i = 0; i < points.Count - 1; ++i)
                {
                    var p0 = points[i];
                    var p1 = points[i + 1];
                    var Q = new Point(0.75 * p0.X + 0.25 * p1.X, 0.75 * p0.Y + 0.25 * p1.Y);
                    var R = new Point(0.25 * p0.X + 0.75 * p1.X, 0.25 * p0.Y + 0.75 * p1.Y);
                    newPoints.Add(Q);
                    newPoints.Add(R);
                }
                newPoints.Add(points.Last()); // Always keep last point

                // Each later pass refines the previous pass's output. With zero iterations, the
                // input list itself is returned.
                points = newPoints;
            }
            return points;
        }

        /// <summary>
        /// Turns every pair of consecutive points into a cubic Bezier segment whose control points
        /// use the neighbouring points, so the curve passes through every point.
        /// </summary>
        private static Geometry CatmullRomToBezierGeometry(List<Point> points)
        {
            if (points.Count == 0)
                return Geometry.Empty;
            // In the smoothing pipeline this receives only one point, for example when all
            // recorded points coincide, because Chaikin turns two or more points into at least
            // four.
            if (points.Count < 3)
            {
                // Fallback: just draw lines
                return new PathGeometry(
                [
                    new PathFigure(points[0], points.Select(x => new LineSegment(x, true)), false)
                ]);
            }

            // The figure is open and starts at the first point; each loop pass appends the segment
            // ending at the next point.
            var figure = new PathFigure(points[0], [], false);

            // Proper Bézier conversion
            for (int i = 0; i < points.Count - 1; i++)
            {
                // Catmull-Rom control points
                Point p0 = (i > 0) ? points[i - 1] : points[i];
                Point p1 = points[i];
                Point p2 = points[i + 1];
                // At the two ends the missing neighbour is replaced by the endpoint itself, which
                // shortens the end tangents.
                Point p3 = (i + 2 < points.Count) ? points[i + 2] : p2;

                // Convert Catmull-Rom segment to Bezier control points:
                var c1 = new Point(p1.X + (p2.X - p0.X) / 6.0, p1.Y + (p2.Y - p0.Y) / 6.0);
                // Example: with p0 (0,0), p1 (6,0), p2 (12,6) and p3 (18,6), c1 is (8,1) and c2 is
                // (10,5).
                var c2 = new Point(p2.X - (p3.X - p1.X) / 6.0, p2.Y - (p3.Y - p1.Y) / 6.0);

                figure.Segments.Add(new BezierSegment(c1, c2, p2, true));
            }

            return new PathGeometry([figure]);
        }

        /// <summary>
        /// In this file the pen only measures render bounds, so its brush does not matter. It is
        /// rebuilt whenever EffectiveLineThickness differs from the cached value.
        /// </summary>
        private Pen GetPen()
        {
            if (cachedPen == null || cachedThickness != EffectiveLineThickness)
            {
                cachedPen = new Pen(Brushes.Black, EffectiveLineThickness)
                {
                    StartLineCap = PenLineCap.Round,
                    EndLineCap = PenLineCap.Round,
                    LineJoin = PenLineJoin.Round
                };
                cachedThickness = EffectiveLineThickness;
            }
            return cachedPen;
        }

        private void ApplyOffsetToPoints(Vector offset)
        {
            // Callers must run UpdateProperties afterwards, since this changes only the points.
            if (offset == default) return;
            for (int i = 0; i < points.Count; i++)
            {
                points[i] = points[i] + offset;
            }
        }

        private void ForceRender()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() => { }, DispatcherPriority.Render);
        }
    }
}
