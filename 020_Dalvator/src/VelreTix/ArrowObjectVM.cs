/*
 * View model for an arrow drawn from StartPoint to EndPoint. Whenever either end or the line
 * thickness changes, it recomputes a scale factor, a rotation angle in degrees and a shaft
 * outline. The view combines these with the fixed arrowhead geometry and its anchor point. The
 * shaft is hidden when the arrow is too short to leave room for it.
 */
using Common;
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace VelreTix
{
    public partial class ArrowObjectVM : LineObjectVM
    {
        [ObservableProperty]
        private double scale;
        [ObservableProperty]
        private double rotateAngle;
        [ObservableProperty]
        private Geometry arrowHeadGeometry = Geometry.Parse("M0.5 11.8268C-0.166667 11.4419 -0.166666 10.4797 0.5 10.0948L17.75 0.135466C18.4167 -0.249434 19.25 0.231692 19.25 1.00149L16.25 10.9608L19.25 20.9201C19.25 21.6899 18.4167 22.171 17.75 21.7861L0.5 11.8268Z");
        [ObservableProperty]
        public Point arrowHeadAnchorPoint = new Point(1, 10.9608);
        [ObservableProperty]
        public Geometry arrowShaftGeometry;
        [ObservableProperty]
        public bool arrowShaftVisible;

        public ArrowObjectVM(OverlayWindowVM overlayWindowVM,
            OverlayWindowStateManager stateManager, SelectionManager selectionManager, UndoManager undoManager,
            double lineThickness, Color color) :
            base(overlayWindowVM, stateManager, selectionManager, undoManager, lineThickness, color)
        {
            PropertyChanged += OnPropertyChanged;
        }

        /// <summary>
        /// Only these three inputs trigger a recompute. Scale, RotateAngle and the shaft properties
        /// set inside UpdateProperties also raise PropertyChanged, but they are filtered out here,
        /// so there is no recursion.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.In(nameof(StartPoint), nameof(EndPoint), nameof(LineThickness)))
            {
                UpdateProperties();
            }
        }

        private void UpdateProperties()
        {
            // This maps thickness linearly to scale: thickness 2 gives 0.5, and thickness 60 gives
            // 0.5 + 58 × 9.5 / 58 = 10.
            Scale = 0.5 + (LineThickness - 2) * 9.5 / 58;

            var directionVector = EndPoint - StartPoint;
            // The angle is that of the start-to-end vector in degrees plus 180, and a zero-length
            // arrow gets 0. For example, an arrow pointing straight right has Atan2 = 0, which
            // gives 180.
            RotateAngle = directionVector.Length == 0 ? 0 : (Math.Atan2(directionVector.Y, directionVector.X) * 180 / Math.PI + 180);

            // 13 × Scale is kept free for the head. With Scale 1, a length of 20 leaves a shaft of
            // 7, which is shown. A length of 13.5 leaves 0.5, which is not above Scale, so the
            // shaft is hidden and the previous geometry is left as it was.
            var shaftLength = directionVector.Length - 13 * Scale;
            ArrowShaftVisible = shaftLength > Scale;
            if (ArrowShaftVisible)
            {
                ArrowShaftGeometry = BuildArrowShaftGeometry(shaftLength, Scale);
            }
        }

        /// <summary>
        /// Builds a closed outline in a frame where the shaft runs along negative x. Two straight
        /// sides start at x = −length, half the shaft width either side of the axis, and are joined
        /// near the origin by an arc of radius rectHeight. Since x1² + y1² = rectHeight², both ends
        /// of the arc lie on that circle.
        /// </summary>
        private static PathGeometry BuildArrowShaftGeometry(double length, double scale)
        {
            if (length < 0)
                throw new ArgumentOutOfRangeException(nameof(length), "Length must be non-negative.");

            if (scale <= 0)
                throw new ArgumentOutOfRangeException(nameof(scale), "Scale must be positive.");

            double shaftWidth = 7 * scale;

            double rectHeight = 1.43544 * scale;

            double offset = shaftWidth * 0.5;

            double h = rectHeight;
            double hSquared = h * h;
            double l = length;

            double x = Math.Sqrt(l * l + hSquared);

            double x1 = -hSquared / x;
            double y1 = h * l / x;

            double yRight = -length;

            return new PathGeometry(new[]
            {
                new PathFigure
                {
                    StartPoint = new Point(yRight, -offset),
                    IsClosed = true,
                    Segments =
                    {
                        new LineSegment(new Point(x1, -y1), true),
                        new ArcSegment(new Point(x1, y1), new Size(rectHeight, rectHeight), 0, false, SweepDirection.Clockwise, true),
                        new LineSegment(new Point(yRight, offset), true),
                    }
                }
            });
        }
    }
}
