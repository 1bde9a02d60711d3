/*
 * Coordinates the drawing editor across all overlay windows: it listens to the drawing window
 * model, the overlay state manager, its own selection manager, the undo manager and each overlay
 * window. For the selected tool, each overlay gets a floating preview object at the cursor. A left
 * click in tool mode turns that preview into a real object in the overlay's collection, and the
 * resulting collection change builds a fresh preview. Thickness and color changes made by the user
 * go to the selected object, the most recently added object and every preview. The editor also
 * handles tool hotkeys, undo/redo keys, deletion, number allocation and saving or restoring
 * settings. Detach must be called to undo the event subscriptions made in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Common;

namespace Dalvator;

public class VisualObjectEditor
{
    /// <summary>
    /// The editor's own drawing thickness and color, used for new objects. They change only on user
    /// edits, not when an object is selected, so they can be restored to the drawing window when
    /// the selection is cleared.
    /// </summary>
    public double LineThickness { get; private set; }
    public Color Color { get; private set; }

    public VisualObjectVM? SelectedObject => selectionManager.SelectedObject;

    public VisualObjectEditor(SettingsManager settingsManager, DrawingWindowVM drawingWindowVM,
        IReadOnlyCollection<OverlayWindowContext> overlayContexts, AreaSelectionManager areaSelectionManager,
        OverlayWindowStateManager stateManager, UndoManager undoManager, NumberingMode numberingMode)
    {
        this.settingsManager  = settingsManager;
        settings              = settingsManager.Settings;
        this.drawingWindowVM  = drawingWindowVM;
        this.overlayContexts  = overlayContexts;
        this.areaSelectionManager = areaSelectionManager;
        this.stateManager     = stateManager;
        this.undoManager      = undoManager;
        this.numberingMode    = numberingMode;

        LineThickness = drawingWindowVM.SelectedLineThickness;
        Color         = drawingWindowVM.SelectedColor;

        // Every subscription made here has a matching removal in Detach.
        drawingWindowVM.PropertyChanged               += DrawingWindowVM_PropertyChanged;
        drawingWindowVM.SelectedLineThicknessChanged  += DrawingWindowVM_SelectedLineThicknessChanged;
        drawingWindowVM.SelectedColorChanged          += DrawingWindowVM_SelectedColorChanged;

        stateManager.StateChanged                     += StateManager_StateChanged;

        selectionManager.SelectedObjectChanged        += SelectionManager_SelectedObjectChanged;

        undoManager.ObjectAdded                       += UndoManager_ObjectAdded;

        foreach (OverlayWindowContext context in overlayContexts)
        {
            context.OverlayWindow.MouseLeftButtonDown += OverlayWindow_MouseLeftButtonDown;
            context.OverlayWindowVM.VisualObjects.CollectionChanged += VisualObjects_CollectionChanged;
            context.OverlayWindowVM.CoordinatesRescaled += OverlayWindowVM_CoordinatesRescaled;
        }
    }

    private void DrawingWindowVM_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName != nameof(DrawingWindowVM.SelectedTool))
            return;

        // Any tool other than None puts the overlays into drawing mode; None returns them to plain
        // selection.
        bool overlayInteractive = drawingWindowVM.SelectedTool != DrawingTool.None;

        stateManager.SetState(overlayInteractive ? OverlayWindowState.DrawingToolSelected : OverlayWindowState.Selected);

        OverlayWindowVM? selectedOverlayWindowVM = GetSelectedOverlayWindowVM();
        // Choosing Blur starts preparing the blurred image for the overlay that owns the selected
        // area, ahead of the first blur object. GetBlurredImageAsync is started but not awaited.
        if (drawingWindowVM.SelectedTool == DrawingTool.Blur && selectedOverlayWindowVM != null)
            blurredImageProvider.GetBlurredImageAsync(selectedOverlayWindowVM);

        // Previews are rebuilt so each overlay shows an object of the newly chosen tool, or none.
        RecreateFloatingObjects();

        // Switching tools drops the selection and the "just added" object, so later color or
        // thickness edits don't hit an object from the previous tool.
        selectionManager.Select(null);
        lastAddedVisualObjectVM = null;
    }

    private void DrawingWindowVM_SelectedLineThicknessChanged(object? sender, PropertyChangeSourceEventArgs e)
    {
        // Changes flagged as programmatic are ignored, so only changes not marked that way are
        // pushed into objects.
        if (e.IsProgrammaticChange)
            return;

        if (selectionManager.SelectedObject != null)
            selectionManager.SelectedObject.LineThickness = drawingWindowVM.SelectedLineThickness;

        // The object drawn last, even if not selected, still takes the new thickness until
        // selection, state or tool changes clear this reference.
        if (lastAddedVisualObjectVM != null)
            lastAddedVisualObjectVM.LineThickness = drawingWindowVM.SelectedLineThickness;

        LineThickness = drawingWindowVM.SelectedLineThickness;

        foreach (OverlayWindowContext context in overlayContexts)
        {
            // Previews are updated too, so the next object placed already uses the new thickness.
            if (context.OverlayWindowVM.FloatingObject is VisualObjectVM floatingObjectVM)
                floatingObjectVM.LineThickness = LineThickness;
        }
    }

    private void DrawingWindowVM_SelectedColorChanged(object? sender, PropertyChangeSourceEventArgs e)
    {
        if (e.IsProgrammaticChange)
            return;

        if (selectionManager.SelectedObject != null)
            selectionManager.SelectedObject.Color = drawingWindowVM.SelectedColor;

        if (lastAddedVisualObjectVM != null)
            lastAddedVisualObjectVM.Color = drawingWindowVM.SelectedColor;

        Color = drawingWindowVM.SelectedColor;

        foreach (OverlayWindowContext context in overlayContexts)
        {
            if (context.OverlayWindowVM.FloatingObject is VisualObjectVM floatingObjectVM)
                floatingObjectVM.Color = Color;
        }
    }

    private void StateManager_StateChanged(object? sender, OverlayWindowStateChangedEventArgs e)
    {
        // Entering tool mode rebuilds previews. Returning to plain selection forgets the last
        // added object, so later edits no longer apply to it.
        if (stateManager.State == OverlayWindowState.DrawingToolSelected)
            RecreateFloatingObjects();
        else if (stateManager.State == OverlayWindowState.Selected)
            lastAddedVisualObjectVM = null;
    }

    private void SelectionManager_SelectedObjectChanged(object? sender, EventArgs e)
    {
        // Keep the editor selected thickness and color in sync with the currently selected object
        if (selectionManager.SelectedObject != null)
        {
            drawingWindowVM.SetSelectedLineThickness(selectionManager.SelectedObject.LineThickness);
            drawingWindowVM.SetSelectedColor(selectionManager.SelectedObject.Color);
        }
        else
        {
            // With nothing selected, the drawing window shows the editor's own values again, not
            // those of the object that was just deselected.
            drawingWindowVM.SetSelectedLineThickness(LineThickness);
            drawingWindowVM.SetSelectedColor(Color);
        }
        
        // Undo colors after selection changes aren't a great idea
        lastAddedVisualObjectVM = null;
    }
    
    private void UndoManager_ObjectAdded(object? sender, ObjectAddedEventArgs e)
    {
        // The undo manager raises ObjectAdded only for actions pushed as new entries, so this
        // tracks the object most recently added to history.
        lastAddedVisualObjectVM = e.VisualObject;
    }

    private void OverlayWindow_MouseLeftButtonDown(object? sender, MouseButtonEventArgs e)
    {
        // Assumes the sender is an OverlayWindow whose DataContext is an OverlayWindowVM;
        // otherwise the ! dereferences fail.
        var overlayWindowVM = (sender as OverlayWindow)!.DataContext as OverlayWindowVM;

        if (stateManager.State == OverlayWindowState.DrawingToolSelected)
        {
            if (overlayWindowVM!.FloatingObject is VisualObjectVM visualObjectVM)
            {
                // The preview is detached from the overlay before insertion. Inserting it raises
                // CollectionChanged, which calls RecreateFloatingObjects and puts a new preview in
                // its place.
                overlayWindowVM.FloatingObject = null;

                // Unlike previews, a placed object is drawn interactively by the user from this
                // click onward.
                visualObjectVM.NeedsInteractiveDrawing = true;
                overlayWindowVM.VisualObjects.Insert(visualObjectVM.GetInsertZIndex(), visualObjectVM);

                // Marks the click as consumed so no other handler acts on the same press.
                e.Handled = true;
            }
        }
    }

    internal void OverlayWindow_PreviewMouseRightButtonDown(object? sender, MouseButtonEventArgs e)
    {
        // A right click only clears the selection, and only when an area is selected, the state is
        // one of the three listed and something is selected. Otherwise the event passes on.
        if (GetSelectedOverlayWindowVM() != null &&
            stateManager.State.In(OverlayWindowState.Selected, OverlayWindowState.DrawingToolSelected, OverlayWindowState.EditingText) &&
            selectionManager.SelectedObject != null)
        {
            selectionManager.Select(null);

            e.Handled = true;
        }
    }

    private void VisualObjects_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Reset clears the whole collection, so the tracked object is gone in that case as well as
        // when it is listed among the removed items.
        if (lastAddedVisualObjectVM != null &&
            (e.Action == NotifyCollectionChangedAction.Reset || e.OldItems?.Contains(lastAddedVisualObjectVM) == true))
        {
            lastAddedVisualObjectVM = null;
        }

        // Rebuilt on every change, so a Number preview picks up a fresh value from
        // GetNextNumberValue after objects are added or removed.
        RecreateFloatingObjects();
    }

    private void OverlayWindowVM_CoordinatesRescaled(object? sender, CoordinatesRescaledEventArgs e)
    {
        var overlayWindowVM = (OverlayWindowVM)sender!;

        // Only objects currently on the overlay are rescaled here; the undo manager rescales
        // history states and objects that exist only in history.
        foreach (VisualObjectVM visualObject in overlayWindowVM.VisualObjects)
            visualObject.RescaleCoordinates(e.Factor);

        undoManager.RescaleCoordinates(overlayWindowVM, e.Factor);
    }

    public bool ProcessKey(Key key, ModifierKeys modifiers)
    {
        // Undo and redo are skipped while a process state is active, but the key is still reported
        // as handled.
        bool processInProgress = stateManager.State.IsProcess();

        switch (key)
        {
            case Key.A when modifiers == ModifierKeys.None:
                drawingWindowVM.SelectToolByHotkeyCommand.ExecuteIfCan(DrawingTool.Arrow);
                return true;

            case Key.L when modifiers == ModifierKeys.None:
                drawingWindowVM.SelectToolByHotkeyCommand.ExecuteIfCan(DrawingTool.Line);
                return true;

            case Key.P when modifiers == ModifierKeys.None:
                drawingWindowVM.SelectToolByHotkeyCommand.ExecuteIfCan(DrawingTool.Pencil);
                return true;

            // H and M both select the Marker tool.
            case Key.H when modifiers == ModifierKeys.None:
            case Key.M when modifiers == ModifierKeys.None:
                drawingWindowVM.SelectToolByHotkeyCommand.ExecuteIfCan(DrawingTool.Marker);
                return true;

            case Key.R when modifiers == ModifierKeys.None:
                drawingWindowVM.SelectToolByHotkeyCommand.ExecuteIfCan(DrawingTool.Rectangle);
                return true;

            case Key.O when modifiers == ModifierKeys.None:
                drawingWindowVM.SelectToolByHotkeyCommand.ExecuteIfCan(DrawingTool.Oval);
                return true;

            case Key.T when modifiers == ModifierKeys.None:
                drawingWindowVM.SelectToolByHotkeyCommand.ExecuteIfCan(DrawingTool.Text);
                return true;

            case Key.N when modifiers == ModifierKeys.None:
                drawingWindowVM.SelectToolByHotkeyCommand.ExecuteIfCan(DrawingTool.Number);
                return true;

            case Key.B when modifiers == ModifierKeys.None:
                drawingWindowVM.SelectToolByHotkeyCommand.ExecuteIfCan(DrawingTool.Blur);
                return true;

            case Key.Z when modifiers == ModifierKeys.Control:
                if (!processInProgress)
                    undoManager.UndoCommand.ExecuteIfCan();
                return true;

            case Key.Y when modifiers == ModifierKeys.Control:
                if (!processInProgress)
                    undoManager.RedoCommand.ExecuteIfCan();
                return true;

            // Backspace and Delete remove the selected object only in tool mode, and still consume
            // the key in every other state.
            case Key.Back when modifiers == ModifierKeys.None:
            case Key.Delete when modifiers == ModifierKeys.None:
                if (stateManager.State == OverlayWindowState.DrawingToolSelected && selectionManager.SelectedObject != null)
                    DeleteObject(selectionManager.SelectedObject);
                return true;
        }
        // False tells the caller the key was not handled.
        return false;
    }

    public void ProcessMouseWheel(MouseWheelEventArgs e)
    {
        drawingWindowVM.ChangeLineThicknessByMouseCommand.Execute(e);
    }

    public void SaveSettings()
    {
        // Thickness is stored as a whole number, so 4.6 is saved as 5.
        settings.EditorSelectedLineThickness = (int)Math.Round(LineThickness);
        settings.EditorSelectedColor         = Color;
        settings.EditorAvailableColors       = drawingWindowVM.AvailableColors.ToList();

        settingsManager.SaveSettings();
    }

    public void SaveSelectedTool()
    {
        settings.EditorSelectedTool            = drawingWindowVM.SelectedTool;

        settingsManager.SaveSettings();
    }

    public void RestoreSettings()
    {
        // The stored thickness goes through Clamp(2, 60) before it reaches the drawing window.
        drawingWindowVM.SelectedLineThickness = settings.EditorSelectedLineThickness.Clamp(2, 60);

        // Copies at most 9 stored colors into the first slots; slots beyond the stored count keep
        // their current colors.
        for (int i = 0; i < Math.Min(settings.EditorAvailableColors.Count, 9); i++)
            drawingWindowVM.AvailableColors[i] = settings.EditorAvailableColors[i];

        drawingWindowVM.SelectedColor = settings.EditorSelectedColor;
        drawingWindowVM.RaiseSelectedColorChanged();
    }

    public void RestoreSelectedTool()
    {
        // A default of None or Arrow overrides the saved tool; any other default restores the tool
        // saved by SaveSelectedTool.
        DrawingTool tool = settings.EditorDefaultTool switch
        {
            EditorDefaultTool.None => DrawingTool.None,
            EditorDefaultTool.Arrow => DrawingTool.Arrow,
            _ => settings.EditorSelectedTool
        };

        // None is assigned directly, while real tools go through the hotkey command and so only
        // apply when it can execute.
        if (tool == DrawingTool.None)
            drawingWindowVM.SelectedTool = DrawingTool.None;
        else
            drawingWindowVM.SelectToolByHotkeyCommand.ExecuteIfCan(tool);
    }

    public void Detach()
    {
        drawingWindowVM.PropertyChanged              -= DrawingWindowVM_PropertyChanged;
        drawingWindowVM.SelectedLineThicknessChanged -= DrawingWindowVM_SelectedLineThicknessChanged;
        drawingWindowVM.SelectedColorChanged         -= DrawingWindowVM_SelectedColorChanged;

        stateManager.StateChanged                    -= StateManager_StateChanged;

        selectionManager.SelectedObjectChanged       -= SelectionManager_SelectedObjectChanged;

        undoManager.ObjectAdded                      -= UndoManager_ObjectAdded;

        foreach (OverlayWindowContext context in overlayContexts)
        {
            context.OverlayWindow.MouseLeftButtonDown         -= OverlayWindow_MouseLeftButtonDown;
            context.OverlayWindowVM.VisualObjects.CollectionChanged -= VisualObjects_CollectionChanged;
            context.OverlayWindowVM.CoordinatesRescaled       -= OverlayWindowVM_CoordinatesRescaled;
        }

        // Clears the selection last, after the handlers are detached, so this editor doesn't react
        // to its own deselect.
        selectionManager.Select(null);
    }

    public void DeleteObject(VisualObjectVM visualObject)
    {
        // The selection is cleared first so it never references an object that is leaving the
        // canvas.
        if (selectionManager.SelectedObject == visualObject)
            selectionManager.Select(null);

        // The action is built before removal because its constructor records the object's index in
        // the collection, which is needed to restore the original order on undo.
        undoManager.RegisterAction(new DeleteObjectAction(visualObject, selectionManager));

        visualObject.OverlayWindowVM.VisualObjects.Remove(visualObject);
    }

    /// <summary>
    /// Unlike DeleteObject, this records nothing to undo: the object is removed, its history
    /// entries are dropped and it is detached, so it cannot be restored.
    /// </summary>
    public void DeleteObjectPermanently(VisualObjectVM visualObject)
    {
        if (selectionManager.SelectedObject == visualObject)
            selectionManager.Select(null);

        visualObject.OverlayWindowVM.VisualObjects.Remove(visualObject);
        undoManager.ForgetObject(visualObject);

        visualObject.Detach();
    }

    /// <summary>
    /// Every new object takes the editor's current thickness and color. Number gets the next free
    /// number and Blur shares the editor's blurred image provider. Tools without a case, such as
    /// None, yield null.
    /// </summary>
    private VisualObjectVM? CreateVisualObject(DrawingTool tool, OverlayWindowVM overlayWindowVM)
    {
        return tool switch
        {
            DrawingTool.Arrow     => new ArrowObjectVM(overlayWindowVM, stateManager, selectionManager, undoManager, LineThickness, Color),
            DrawingTool.Line      => new LineObjectVM(overlayWindowVM, stateManager, selectionManager, undoManager, LineThickness, Color),
            DrawingTool.Pencil    => new PencilObjectVM(overlayWindowVM, stateManager, selectionManager, undoManager, LineThickness, Color),
            DrawingTool.Marker    => new MarkerObjectVM(overlayWindowVM, stateManager, selectionManager, undoManager, LineThickness, Color),
            DrawingTool.Rectangle => new RectangleObjectVM(overlayWindowVM, stateManager, selectionManager, undoManager, LineThickness, Color),
            DrawingTool.Oval      => new OvalObjectVM(overlayWindowVM, stateManager, selectionManager, undoManager, LineThickness, Color),
            DrawingTool.Text      => new TextObjectVM(overlayWindowVM, stateManager, selectionManager, undoManager, LineThickness, Color),
            DrawingTool.Number    => new NumberObjectVM(overlayWindowVM, stateManager, selectionManager, undoManager, LineThickness, Color, GetNextNumberValue()),
            DrawingTool.Blur      => new BlurObjectVM(overlayWindowVM, stateManager, selectionManager, undoManager, LineThickness, Color, blurredImageProvider),
            _ => null
        };
    }

    private void RecreateFloatingObjects()
    {
        foreach (OverlayWindowContext context in overlayContexts)
        {
            (context.OverlayWindowVM.FloatingObject as VisualObjectVM)?.Detach();

            if (drawingWindowVM.SelectedTool != DrawingTool.None) {
                // Only reached for tools other than None; the ! relies on CreateVisualObject
                // having a case for every such tool.
                VisualObjectVM visualObjectVM = CreateVisualObject(drawingWindowVM.SelectedTool, context.OverlayWindowVM)!;

                // Previews only follow the cursor; they are not drawn interactively until a click
                // places them.
                visualObjectVM.NeedsInteractiveDrawing = false;
                visualObjectVM.UpdateFloatingObjectPosition(context.OverlayWindow.GetCursorPosition());
                context.OverlayWindowVM.FloatingObject = visualObjectVM;
            }
            else
            {
                context.OverlayWindowVM.FloatingObject = null;
            }
        }
    }

    private OverlayWindowVM? GetSelectedOverlayWindowVM()
    {
        // Without a selected area there is no owning overlay to report.
        if (!areaSelectionManager.HasArea)
            return null;

        return areaSelectionManager.Owner;
    }

    /// <summary>
    /// Collects numbers from every overlay, not just one. With used values {1, 2, 4}, AfterLast
    /// gives 5 and the other mode gives 3, the lowest gap. With no numbers, both give 1.
    /// </summary>
    private int GetNextNumberValue()
    {
        var usedValues = new HashSet<int>();
        foreach (OverlayWindowContext context in overlayContexts)
            usedValues.UnionWith(context.OverlayWindowVM.VisualObjects.OfType<NumberObjectVM>().Select(x => x.Number));

        if (numberingMode == NumberingMode.AfterLast)
        {
            return usedValues.Count != 0 ? usedValues.Max() + 1 : 1;
        }

        int next = 1;
        while (usedValues.Contains(next))
            ++next;
        return next;
    }

    /// <summary>
    /// The editor owns its selection manager; the objects it creates receive this instance, and
    /// DeleteObjectAction keeps it to deselect on redo.
    /// </summary>
    private readonly SelectionManager           selectionManager    = new();
    private readonly BlurredImageProvider       blurredImageProvider = new();

    private readonly SettingsManager            settingsManager;
    private readonly Settings                   settings;
    private readonly DrawingWindowVM            drawingWindowVM;
    private readonly IReadOnlyCollection<OverlayWindowContext> overlayContexts;
    private readonly AreaSelectionManager       areaSelectionManager;
    private readonly OverlayWindowStateManager  stateManager;
    private readonly UndoManager                undoManager;

    /// <summary>
    /// The object most recently added to history, which keeps receiving thickness and color edits
    /// until a selection change, a return to plain selection, a tool change or its removal clears
    /// it.
    /// </summary>
    private VisualObjectVM?                     lastAddedVisualObjectVM;

    private readonly NumberingMode              numberingMode;
}
