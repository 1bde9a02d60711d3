/*
 * Base view model for overlay objects the user draws and drags. Mouse commands move the shared
 * OverlayWindowStateManager through two state cycles. Drawing goes
 * DrawingToolSelected→DrawingObject→DrawingToolSelected, and moving goes
 * DrawingToolSelected/EditingText→ReadyToMoveObject→MovingObject→DrawingToolSelected. Each step
 * hands a point to a protected virtual hook for subclasses. Selection and cursor properties are
 * recomputed from manager events. LineThickness and Color changes register undo actions except
 * while drawing or floating. Detach must be called to drop the event subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Common;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Dalvator;

public abstract partial class VisualObjectVM : FloatingObjectVM
{
    protected readonly OverlayWindowStateManager stateManager;
    protected readonly SelectionManager selectionManager;
    protected readonly UndoManager undoManager;

    /// <summary>
    /// Set when a move really starts: oldZIndex is the object's index before it was raised, and
    /// newZIndex is the top index.
    /// </summary>
    protected int oldZIndex;
    protected int newZIndex;
    /// <summary>
    /// True only between this object's own start command and its end command, so Draw/Move events
    /// for other objects are ignored.
    /// </summary>
    protected bool isDragging;

    [ObservableProperty]
    private double lineThickness;

    [ObservableProperty]
    private double effectiveLineThickness;

    [ObservableProperty]
    private Color color;

    [ObservableProperty]
    private Cursor cursor;

    [ObservableProperty]
    private bool selectionVisible;

    [ObservableProperty]
    private bool selectionHitTestEnabled;

    [ObservableProperty]
    private bool fadingOut;

    /// <summary>
    /// Stays true until OnViewReady has simulated the first press, so a new object starts drawing
    /// at once.
    /// </summary>
    public bool NeedsInteractiveDrawing { get; set; } = true;

    /// <summary>
    /// When true at the end of drawing, the object is removed instead of being added to undo
    /// history.
    /// </summary>
    protected virtual bool IsEmpty => false;

    protected VisualObjectVM(OverlayWindowVM overlayWindowVM,
                             OverlayWindowStateManager stateManager,
                             SelectionManager selectionManager,
                             UndoManager undoManager,
                             double lineThickness,
                             Color color) : base(overlayWindowVM)
    {
        this.stateManager = stateManager;
        this.selectionManager = selectionManager;
        this.undoManager = undoManager;
        // Assigning the backing fields, not the generated properties, skips
        // OnLineThicknessChanged/OnColorChanged, so construction registers no undo actions.
        this.lineThickness = lineThickness;
        this.color = color;
        effectiveLineThickness = GetEffectiveLineThickness();
        // The managers keep references to this object through these handlers until Detach runs.
        stateManager.StateChanged += StateManager_StateChanged;
        selectionManager.SelectedObjectChanged += SelectionManager_SelectedObjectChanged;
    }

    private void StateManager_StateChanged(object sender, OverlayWindowStateChangedEventArgs e)
    {
        UpdateSelectionProperties();
        UpdateCursor();
    }

    private void SelectionManager_SelectedObjectChanged(object sender, EventArgs e)
    {
        UpdateSelectionProperties();
    }

    [RelayCommand]
    private void StartDraw(MouseButtonEventArgs e)
    {
        if (stateManager.State == OverlayWindowState.DrawingToolSelected)
        {
            (e.Source as UIElement).CaptureMouse();
            isDragging = true;
            // State is set before Select, so the selection handles stay hidden while drawing
            // (SelectionVisible needs DrawingToolSelected).
            stateManager.SetState(OverlayWindowState.DrawingObject, OverlayWindowVM);
            selectionManager.Select(this);
            StartDraw(e.GetPosition(null));
            e.Handled = true;
        }
    }

    [RelayCommand]
    private void Draw(MouseEventArgs e)
    {
        if (stateManager.State == OverlayWindowState.DrawingObject && isDragging)
        {
            Draw(e.GetPosition(null));
            e.Handled = true;
        }
    }

    [RelayCommand]
    private void EndDraw(MouseButtonEventArgs e)
    {
        if (stateManager.State == OverlayWindowState.DrawingObject && isDragging)
        {
            isDragging = false;
            EndDraw();
            (e.Source as UIElement).ReleaseMouseCapture();
            e.Handled = true;
        }
    }

    [RelayCommand]
    private void StartMove(MouseButtonEventArgs e)
    {
        if (stateManager.State.In(OverlayWindowState.DrawingToolSelected, OverlayWindowState.EditingText))
        {
            (e.Source as UIElement).CaptureMouse();
            isDragging = true;
            // ReadyToMoveObject lets a click with no drag end without reordering the objects.
            stateManager.SetState(OverlayWindowState.ReadyToMoveObject, OverlayWindowVM);
            selectionManager.Select(this);
            StartMove(e.GetPosition(null));
            e.Handled = true;
        }
    }

    [RelayCommand]
    private void Move(MouseEventArgs e)
    {
        if (stateManager.State == OverlayWindowState.ReadyToMoveObject && isDragging)
        {
            // On the first Move after the press, the object is raised to the top. With 5 objects,
            // newZIndex = 5 - 1 = 4, and SetZIndex returns the old index, for example 1.
            stateManager.SetState(OverlayWindowState.MovingObject, OverlayWindowVM);
            newZIndex = GetInsertZIndex() - 1;
            oldZIndex = SetZIndex(newZIndex);
        }

        // Not an else branch, so the same event that switched the state also moves the object.
        if (stateManager.State == OverlayWindowState.MovingObject && isDragging)
        {
            Move(e.GetPosition(null));
            e.Handled = true;
        }
    }

    [RelayCommand]
    private void EndMove(MouseButtonEventArgs e)
    {
        if (stateManager.State.In(OverlayWindowState.ReadyToMoveObject,
                                  OverlayWindowState.MovingObject) && isDragging)
        {
            isDragging = false;
            EndMove();
            stateManager.SetState(OverlayWindowState.DrawingToolSelected, null);
            (e.Source as UIElement).ReleaseMouseCapture();
            e.Handled = true;
        }
    }

    public void OnViewReady(UIElement mainElement)
    {
        if (!NeedsInteractiveDrawing)
        {
            return;
        }

        // Synthesized left-button press whose source is the view element, so StartDraw captures
        // the mouse on it. The flag is cleared even if the current state made the command do
        // nothing.
        var e = new MouseButtonEventArgs(
            Mouse.PrimaryDevice,
            Environment.TickCount,
            MouseButton.Left)
        {
            RoutedEvent = UIElement.MouseLeftButtonDownEvent,
            Source = mainElement
        };
        StartDrawCommand.Execute(e);
        NeedsInteractiveDrawing = false;
    }

    public virtual void Detach()
    {
        stateManager.StateChanged -= StateManager_StateChanged;
        selectionManager.SelectedObjectChanged -= SelectionManager_SelectedObjectChanged;
    }

    public virtual void RescaleCoordinates(double factor)
    {
    }

    public virtual int GetInsertZIndex()
    {
        return OverlayWindowVM.VisualObjects.Count;
    }

    public override string ToString()
    {
        // A type named LineObjectVM shows as "Line".
        return GetType().Name.Replace("ObjectVM", "");
    }

    protected virtual void StartDraw(Point mousePosition)
    {
    }

    protected virtual void Draw(Point mousePosition)
    {
    }

    protected virtual void EndDraw()
    {
        // The selection and state are reset first. Then an empty object is dropped, and any other
        // object gets an AddObjectAction.
        selectionManager.Select(null);
        stateManager.SetState(OverlayWindowState.DrawingToolSelected, null);
        if (IsEmpty)
        {
            OverlayWindowVM.VisualObjects.Remove(this);
            return;
        }

        undoManager.RegisterAction(new AddObjectAction(this, selectionManager));
    }

    protected virtual void StartMove(Point mousePosition)
    {
    }

    protected virtual void Move(Point mousePosition)
    {
    }

    protected virtual void EndMove()
    {
    }

    protected virtual void UpdateSelectionProperties()
    {
        var isSelected = selectionManager.SelectedObject == this;
        // Handles are visible only for the selected object while the tool is idle, but hit testing
        // stays on whenever it is selected.
        SelectionVisible = isSelected && stateManager.State == OverlayWindowState.DrawingToolSelected;
        SelectionHitTestEnabled = isSelected;
    }

    protected virtual void UpdateCursor()
    {
        // FloatingCursor is used while drawing, an arrow in the other interactive states, and null
        // in any other state.
        Cursor = stateManager.State switch
        {
            OverlayWindowState.DrawingObject => FloatingCursor,
            OverlayWindowState.DrawingToolSelected or OverlayWindowState.ReadyToMoveObject
                or OverlayWindowState.MovingObject or OverlayWindowState.EditingText => Cursors.Arrow,
            _ => null
        };
    }

    protected int SetZIndex(int newZIndex)
    {
        var oldZIndex = OverlayWindowVM.VisualObjects.IndexOf(this);
        // If the object is not in the list (-1) or the target is out of range, nothing moves, but
        // the found index is still returned.
        if (oldZIndex >= 0 && newZIndex >= 0 && newZIndex < OverlayWindowVM.VisualObjects.Count)
        {
            OverlayWindowVM.VisualObjects.Move(oldZIndex, newZIndex);
        }

        return oldZIndex;
    }

    protected virtual double GetEffectiveLineThickness()
    {
        return LineThickness;
    }

    partial void OnLineThicknessChanged(double oldValue, double newValue)
    {
        // Subclasses can derive the drawn thickness through GetEffectiveLineThickness. Notifying
        // the selection lets SelectedObjectChanged subscribers see the new value.
        EffectiveLineThickness = GetEffectiveLineThickness();

        if (selectionManager.SelectedObject == this)
        {
            selectionManager.RaiseSelectedObjectChanged();
        }

        // Changes made while drawing or floating get no undo entry.
        if (stateManager.State != OverlayWindowState.DrawingObject && !IsFloating)
        {
            undoManager.RegisterAction(new ChangeObjectStateAction<VisualObjectVM, double>(
                UndoActionKind.ChangeLineThickness, this, oldValue, newValue, static (obj, state) => obj.LineThickness = state,
                true, null));
        }
    }

    partial void OnColorChanged(Color oldValue, Color newValue)
    {
        if (selectionManager.SelectedObject == this)
        {
            selectionManager.RaiseSelectedObjectChanged();
        }

        // The same undo rule as for LineThickness applies.
        if (stateManager.State != OverlayWindowState.DrawingObject && !IsFloating)
        {
            undoManager.RegisterAction(new ChangeObjectStateAction<VisualObjectVM, Color>(UndoActionKind.ChangeColor,
                this, oldValue, newValue, static (obj, state) => obj.Color = state, false, null));
        }
    }
}
