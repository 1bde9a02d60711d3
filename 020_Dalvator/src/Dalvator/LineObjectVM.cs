/*
 * Holds a line as two points and edits them through three mouse gestures: draw, move and resize.
 * Each gesture's start method creates a behavior object that remembers the initial points and the
 * grab position, and the follow-up calls ask it for new points. The end methods compare against
 * those initial points and register an undo action only when something changed. The behavior
 * fields are null until a start method runs, so StartDraw, StartMove or StartResize must come
 * before the matching Draw, Move or Resize.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Dalvator;

public partial class LineObjectVM : ResizableObjectVM<LineHandle> {
  private TwoPointObjectMovingBehavior movingBehavior;
  private TwoPointObjectSizingBehavior sizingBehavior;
  [ObservableProperty]
  public Point startPoint;
  [ObservableProperty]
  public Point endPoint;

  /// <summary>
  /// A zero-length line, such as one just begun by StartDraw or one that is floating, counts as
  /// empty.
  /// </summary>
  protected override bool IsEmpty => StartPoint.AlmostEquals(EndPoint);

  public LineObjectVM(OverlayWindowVM overlayWindowVM, OverlayWindowStateManager stateManager, SelectionManager selectionManager, UndoManager undoManager, double lineThickness, Color color)
      : base(overlayWindowVM, stateManager, selectionManager, undoManager, lineThickness, color) {
  }

  /// <summary>
  /// Both handle commands forward the mouse event and the grabbed handle to the StartResize
  /// overload that takes MouseButtonEventArgs.
  /// </summary>
  [RelayCommand]
  private void StartResizeFromStartHandle(MouseButtonEventArgs e) {
    StartResize(e, LineHandle.Start);
  }

  [RelayCommand]
  private void StartResizeFromEndHandle(MouseButtonEventArgs e) {
    StartResize(e, LineHandle.End);
  }


  /// <summary>
  /// Both points are scaled from their current values before either is set. Example: factor 2 turns
  /// (10, 10)-(200, 100) into (20, 20)-(400, 200).
  /// </summary>
  public override void RescaleCoordinates(double factor) {
    var scaledStartPoint = StartPoint.Scale(factor);
    var scaledEndPoint = EndPoint.Scale(factor);

    StartPoint = scaledStartPoint;
    EndPoint = scaledEndPoint;
  }
  

  #region Draw Methods

  protected override void StartDraw(Point mousePosition) {
    StartPoint = mousePosition;
    EndPoint = mousePosition;

    // Drawing reuses the sizing behavior, dragging the End handle from the press point.
    sizingBehavior = new TwoPointObjectSizingBehavior(StartPoint, EndPoint, LineHandle.End, mousePosition);
  }
  protected override void Draw(Point mousePosition) {
    // The Shift state is read on every mouse move, so pressing or releasing it during a drag takes
    // effect on the next move.
    var (newStartPoint, newEndPoint) = sizingBehavior.ProcessMouseMove(mousePosition, Keyboard.Modifiers == ModifierKeys.Shift);
    StartPoint = newStartPoint;
    EndPoint = newEndPoint;
  }

  #endregion


  #region Move Methods

  protected override void StartMove(Point mousePosition) {
    movingBehavior = new TwoPointObjectMovingBehavior(StartPoint, EndPoint, mousePosition);
  }

  protected override void Move(Point mousePosition) {
    var (newStartPoint, newEndPoint) = movingBehavior.ProcessMouseMove(mousePosition);
    StartPoint = newStartPoint;
    EndPoint = newEndPoint;
  }

  protected override void EndMove() {
    // The move undo state also carries oldZIndex and newZIndex, so undo and redo restore stacking
    // order as well as position. Rescaling the stored state scales both points and leaves the
    // z-index unchanged.
    if (StartPoint != movingBehavior.InitialStartPoint || EndPoint != movingBehavior.InitialEndPoint)
      undoManager.RegisterAction(new ChangeObjectStateAction<LineObjectVM, (Point startPoint, Point endPoint, int zIndex)>(UndoActionKind.Move, this, (movingBehavior.InitialStartPoint, movingBehavior.InitialEndPoint, oldZIndex), (StartPoint, EndPoint, newZIndex), static (LineObjectVM obj, (Point startPoint, Point endPoint, int zIndex) state) => {
        obj.StartPoint = state.startPoint;
        obj.EndPoint = state.endPoint;
        obj.SetZIndex(state.zIndex);
      }, rescaleState: static (state, factor) => {
        return (state.startPoint.Scale(factor), state.endPoint.Scale(factor), state.zIndex);
      }));
  }

  /// <summary>
  /// Both points follow the mouse, so a floating line has zero length.
  /// </summary>
  protected override void MoveInFloatingMode(Point mousePosition) {
    StartPoint = mousePosition;
    EndPoint = mousePosition;
  }

  #endregion


  #region Resize Methods

  protected override void StartResize(Point mousePosition, LineHandle lineHandle) {
    sizingBehavior = new TwoPointObjectSizingBehavior(StartPoint, EndPoint, lineHandle, mousePosition);
  }

  protected override void Resize(Point mousePosition) {
    var (newStartPoint, newEndPoint) = sizingBehavior.ProcessMouseMove(mousePosition, Keyboard.Modifiers == ModifierKeys.Shift);
    StartPoint = newStartPoint;
    EndPoint = newEndPoint;
  }

  /// <summary>
  /// Unlike EndMove, the resize undo state stores only the two points and no z-index.
  /// </summary>
  protected override void EndResize() {
    if (StartPoint != sizingBehavior.InitialStartPoint || EndPoint != sizingBehavior.InitialEndPoint)
      undoManager.RegisterAction(new ChangeObjectStateAction<LineObjectVM, (Point startPoint, Point endPoint)>(UndoActionKind.Resize, this, (sizingBehavior.InitialStartPoint, sizingBehavior.InitialEndPoint), (StartPoint, EndPoint), static (LineObjectVM obj, (Point startPoint, Point endPoint) state) => {
        obj.StartPoint = state.startPoint;
        obj.EndPoint = state.endPoint;
      }, rescaleState: static (state, factor) => {
        return (state.startPoint.Scale(factor), state.endPoint.Scale(factor));
      }));
  }

  #endregion
}
