/*
 * Turns a line's StartPoint, EndPoint and LineThickness into the values an arrow view binds to: a
 * head scale, a rotation angle and a tapered shaft geometry. The constructor subscribes to its own
 * PropertyChanged, so every change to one of those three properties reruns UpdateProperties. Until
 * the first such change, Scale and RotateAngle stay 0 and the shaft is hidden. The shaft path is
 * built by a static helper in local coordinates, its length being the line length minus 13 *
 * Scale.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Common;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Dalvator;

public partial class ArrowObjectVM : LineObjectVM {
  [ObservableProperty]
  private double scale;
  [ObservableProperty]
  private double rotateAngle;
  [ObservableProperty]
  private Geometry arrowHeadGeometry = Geometry.Parse("M0.5 11.8268C-0.166667 11.4419 -0.166666 10.4797 0.5 10.0948L17.75 0.135466C18.4167 -0.249434 19.25 0.231692 19.25 1.00149L16.25 10.9608L19.25 20.9201C19.25 21.6899 18.4167 22.171 17.75 21.7861L0.5 11.8268Z");
  [ObservableProperty]
  public Point arrowHeadAnchorPoint = new(1, 10.9608);
  [ObservableProperty]
  public Geometry arrowShaftGeometry;
  [ObservableProperty]
  public bool arrowShaftVisible;

  public ArrowObjectVM(OverlayWindowVM overlayWindowVM, OverlayWindowStateManager stateManager, SelectionManager selectionManager, UndoManager undoManager, double lineThickness, Color color) : base(overlayWindowVM, stateManager, selectionManager, undoManager, lineThickness, color) {
    PropertyChanged += OnPropertyChanged;
  }

  private void OnPropertyChanged(object sender, PropertyChangedEventArgs e) {
    if (e.PropertyName.In("StartPoint", "EndPoint", "LineThickness"))
      UpdateProperties();
  }


  private void UpdateProperties() {
    // Maps thickness linearly from 2..60 onto 0.5..10, without clamping: thickness 2 gives 0.5, 60
    // gives 10, and 10 gives 0.5 + 8 * 9.5 / 58 ≈ 1.81.
    Scale = 0.5 + (LineThickness - 2) * (10 - 0.5) / (60 - 2);
    var difference = EndPoint - StartPoint;

    // Atan2 in degrees, plus 180, so a line drawn straight right (dx > 0, dy = 0) gets 180; a
    // zero-length line is forced to 0.
    RotateAngle = difference.Length == 0 ? 0 : Math.Atan2(difference.Y, difference.X) * 180 / Math.PI + 180;
    var shaftLength = difference.Length - 13 * Scale;

    // While Scale is positive this also keeps the length passed below positive; a hidden shaft
    // keeps its previous ArrowShaftGeometry. Example: thickness 10 and length 100 give 100 - 13 *
    // 1.81 ≈ 76.4, which is visible.
    ArrowShaftVisible = shaftLength > Scale;

    if (ArrowShaftVisible)
       ArrowShaftGeometry = BuildArrowShaftGeometry(shaftLength, Scale);
  }

  /// <summary>
  /// Builds a closed outline that is h wide at the tail (x = -length) and narrows towards the
  /// origin. The points (x0, ±y0) lie on the circle of radius r centred on the origin, since x0² +
  /// y0² = (r⁴ + r²L²) / (L² + r²) = r². Example, scale 1 and length 100: h = 7, r ≈ 1.435, x0 ≈
  /// -0.021, y0 ≈ 1.435.
  /// </summary>
  private static PathGeometry BuildArrowShaftGeometry(double length, double scale) {
    if (length < 0)
      throw new ArgumentOutOfRangeException(nameof(length), "Length must be non-negative.");
    if (scale <= 0)
      throw new ArgumentOutOfRangeException(nameof(scale), "Scale must be positive.");

    // Fixed shape ratios, scaled by the caller
    const double fullLeadingHeight = 7.0;
    const double ArcRadiusY = 1.43544;

    var h = fullLeadingHeight * scale;
    var r = ArcRadiusY * scale;

    var halfH = h * 0.5;
    var e = r * r;
    var L = length;


    var hypotenuse = Math.Sqrt(L * L + e);
    var x0 = -e / hypotenuse;
    var y0 = r * L / hypotenuse;
    var xEnd = -length;

    return new PathGeometry(
      [
      new PathFigure {
        // Path order: tail corner at -halfH, line to (x0, -y0), small clockwise arc of radius r to
        // (x0, y0), line to the other tail corner; IsClosed joins it back to the start.
        StartPoint = new Point(xEnd, -halfH),
        IsClosed = true,
        Segments = {
          new LineSegment(new Point(x0, -y0), true),
          new ArcSegment(
            new Point(x0, y0),
            new Size(r, r),
            rotationAngle: 0,
            isLargeArc: false,
            sweepDirection: SweepDirection.Clockwise,
            isStroked: true),
          new LineSegment(new Point(xEnd,  halfH), true)
        }
      }
      ]
    );
  }
}
