/*
 * Drives screenshot editing across all overlay windows. The selected tool sets the overlay state
 * and gives each window a floating preview object that follows the cursor. A left click in drawing
 * state commits the preview to that window's VisualObjects, and every change to those collections
 * builds fresh previews. Line thickness and color are kept in step between the toolbar, the
 * selected or just-added object and the editor's own defaults. User edits flow out to objects,
 * while selection changes push an object's values back to the toolbar. Window handlers are wired
 * in the constructor, to the windows that exist at that time.
 */
using Common;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace VelreTix
{
    /// <summary>
    /// Represents editor of screenshots. Maintains active visual object, provides it with prepared properties and handles its
    /// mouse events. Maintains selected visual object. Interacts with other classes to delete selected object.
    /// </summary>
    public class ScreenshotEditor
    {
        private readonly ScreenshotEditingDrawingWindowVM drawingWindowVM;
        private readonly OverlayWindowManager overlayWindowManager;
        private readonly OverlayWindowStateManager stateManager;
        private readonly UndoManager undoManager;
        private readonly SelectionManager selectionManager = new SelectionManager();
        private readonly BlurredImageProvider blurredImageProvider = new BlurredImageProvider();

        /// <summary>
        /// Holds the object most recently reported by UndoManager.ObjectAdded. Style edits keep
        /// reaching it until the tool changes, the selection changes, or the state returns to
        /// Default.
        /// </summary>
        private VisualObjectVM lastAddedVisualObjectVM = null;

        #region Drawing properties

        public double LineThickness { get; private set; }
        public Color Color { get; private set; }

        #endregion

        public ScreenshotEditor(ScreenshotEditingDrawingWindowVM drawingWindowVM, OverlayWindowManager overlayWindowManager, OverlayWindowStateManager stateManager,
            UndoManager undoManager)
        {
            this.drawingWindowVM = drawingWindowVM;
            this.overlayWindowManager = overlayWindowManager;
            this.stateManager = stateManager;
            this.undoManager = undoManager;
            // The defaults start from the toolbar's current values and are passed to every object
            // that CreateVisualObject builds.
            LineThickness = drawingWindowVM.SelectedLineThickness;
            Color = drawingWindowVM.SelectedColor;

            drawingWindowVM.PropertyChanged += DrawingWindowVM_PropertyChanged;
            drawingWindowVM.SelectedLineThicknessChanged += DrawingWindowVM_SelectedLineThicknessChanged;
            drawingWindowVM.SelectedColorChanged += DrawingWindowVM_SelectedColorChanged;
            stateManager.StateChanged += StateManager_StateChanged;
            selectionManager.SelectedObjectChanged += SelectionManager_SelectedObjectChanged;
            undoManager.ObjectAdded += UndoManager_ObjectAdded;

            foreach (var window in overlayWindowManager.Windows)
            {
                window.MouseLeftButtonDown += OverlayWindow_MouseLeftButtonDown;
            }

            foreach (var viewModel in overlayWindowManager.WindowVMs)
            {
                viewModel.VisualObjects.CollectionChanged += VisualObjects_CollectionChanged;
            }
        }

        private void DrawingWindowVM_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ScreenshotEditingDrawingWindowVM.SelectedTool))
            {
                var isDrawingToolSelected = drawingWindowVM.SelectedTool is not DrawingTool.None;
                // Any tool other than None puts the overlays into drawing state, and None returns
                // them to Default.
                stateManager.SetState(
                    isDrawingToolSelected ? OverlayWindowState.DrawingToolSelected : OverlayWindowState.Default);

                // Ensure blurred image is started to be generated.
                var selectedWindowVM = overlayWindowManager.GetSelectedWindowVM();
                // The blur task is started but not awaited, so the blurred image can be prepared
                // before the user draws. The selected window can be null when no overlay exists.
                if (drawingWindowVM.SelectedTool is DrawingTool.Blur && selectedWindowVM != null)
                {
                    blurredImageProvider.GetBlurredImageAsync(selectedWindowVM);
                }

                // The previews are rebuilt here as well, so switching directly from one drawing
                // tool to another still gives each window a preview of the new tool's type. In
                // that case the state stays DrawingToolSelected.
                RecreateFloatingObjects();
                selectionManager.Select(null);
                lastAddedVisualObjectVM = null;
            }
        }

        private void DrawingWindowVM_SelectedLineThicknessChanged(object sender, PropertyChangeSourceEventArgs e)
        {
            // Only changes that are not flagged as programmatic are applied, so a value set from
            // code does not spill onto objects or the defaults.
            if (e.IsProgrammaticChange)
                return;

            if (selectionManager.SelectedObject is not null)
            {
                selectionManager.SelectedObject.LineThickness = drawingWindowVM.SelectedLineThickness;
            }

            // Both the selected object and the last added object can receive the value, and they
            // may be the same object.
            if (lastAddedVisualObjectVM is not null)
            {
                lastAddedVisualObjectVM.LineThickness = drawingWindowVM.SelectedLineThickness;
            }

            // The value is stored as the default so objects created later use it. It is also
            // copied to each window's floating preview so the preview matches.
            LineThickness = drawingWindowVM.SelectedLineThickness;

            foreach (var item in overlayWindowManager.WindowVMs)
            {
                if (item.FloatingObject is VisualObjectVM visualObject)
                {
                    visualObject.LineThickness = LineThickness;
                }
            }
        }

        private void DrawingWindowVM_SelectedColorChanged(object sender, PropertyChangeSourceEventArgs e)
        {
            // Follows the same steps as the thickness handler, but for color.
            if (e.IsProgrammaticChange)
                return;

            if (selectionManager.SelectedObject is not null)
            {
                selectionManager.SelectedObject.Color = drawingWindowVM.SelectedColor;
            }

            if (lastAddedVisualObjectVM is not null)
            {
                lastAddedVisualObjectVM.Color = drawingWindowVM.SelectedColor;
            }

            Color = drawingWindowVM.SelectedColor;

            foreach (var item in overlayWindowManager.WindowVMs)
            {
                if (item.FloatingObject is VisualObjectVM visualObject)
                {
                    visualObject.Color = Color;
                }
            }
        }

        private void StateManager_StateChanged(object sender, EventArgs e)
        {
            // Entering drawing state gives every window a fresh preview. Returning to Default
            // drops the link to the last added object.
            if (stateManager.State == OverlayWindowState.DrawingToolSelected)
            {
                RecreateFloatingObjects();
            }
            else if (stateManager.State == OverlayWindowState.Default)
            {
                lastAddedVisualObjectVM = null;
            }
        }

        private void SelectionManager_SelectedObjectChanged(object sender, EventArgs e)
        {
            // With an object selected, the toolbar shows that object's values; with none, it falls
            // back to the defaults. The last added object is forgotten in both cases, so later
            // edits reach only the selection.
            if (selectionManager.SelectedObject is not null)
            {
                drawingWindowVM.SetSelectedLineThickness(selectionManager.SelectedObject.LineThickness);
                drawingWindowVM.SetSelectedColor(selectionManager.SelectedObject.Color);
            }
            else
            {
                drawingWindowVM.SetSelectedLineThickness(LineThickness);
                drawingWindowVM.SetSelectedColor(Color);
            }

            lastAddedVisualObjectVM = null;
        }

        private void UndoManager_ObjectAdded(object sender, ObjectAddedEventArgs e)
        {
            // This is raised only for actions that were actually registered, never during undo or
            // redo, because UndoManager suppresses registration then.
            lastAddedVisualObjectVM = e.VisualObject;
        }

        private void OverlayWindow_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var window = sender as OverlayWindow;
            var viewModel = window.DataContext as OverlayWindowVM;

            if (stateManager.State == OverlayWindowState.DrawingToolSelected)
            {
                // If we left clicked on our overlay window and if we are selecting tool to draw,
                // then we should add current floating object to the screenshot, as user
                // probably tried to draw with that visual object.
                if (viewModel.FloatingObject is VisualObjectVM visualObject)
                {
                    // The preview is detached before the insert, because the insert raises
                    // CollectionChanged. RecreateFloatingObjects then gives this window a new
                    // preview.
                    viewModel.FloatingObject = null;
                    // Previews are built with interactive drawing switched off; it is switched on
                    // only for the committed object.
                    visualObject.NeedsInteractiveDrawing = true;
                    viewModel.VisualObjects.Insert(visualObject.GetInsertZIndex(), visualObject);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// The condition groups as three checks: a selected window exists, the state matches one of
        /// the three patterns, and an object is selected. This is because the is-pattern binds
        /// tighter than &amp;&amp;.
        /// </summary>
        internal void OverlayWindow_PreviewMouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // If there is at least one overlay window (if the last screen was removed, then there might be zero window)
            // and drawing is active, then we should make visual object not selected if it was selected.
            if (overlayWindowManager.GetSelectedWindowVM() is not null && 
                stateManager.State is OverlayWindowState.Selected or OverlayWindowState.DrawingToolSelected or OverlayWindowState.EditingText &&
                selectionManager.SelectedObject is not null)
            {
                selectionManager.Select(null);
                // The click is marked handled only when a selection was actually cleared, so other
                // right-clicks pass through.
                e.Handled = true;
            }
        }

        private void VisualObjects_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Any add, remove or reinsert, including those made by undo and redo, rebuilds the
            // previews in every window, not only in the window that changed.
            RecreateFloatingObjects();
        }

        public void DeleteSelectedObject()
        {
            if (selectionManager.SelectedObject is null)
                return;

            var visualObject = selectionManager.SelectedObject;
            var overlayWindowVM = visualObject.OverlayWindowVM;
            // Deletion happens only in drawing state; in any other state the call does nothing.
            if (stateManager.State == OverlayWindowState.DrawingToolSelected)
            {
                // The selection is cleared first. The action is built before the removal so it can
                // capture the object's index, and the removal is done here because RegisterAction
                // does not run Redo.
                selectionManager.Select(null);
                undoManager.RegisterAction(new DeleteObjectAction(visualObject, selectionManager));
                overlayWindowVM.VisualObjects.Remove(visualObject);
            }
        }

        #region Creation of new visual objects

        /// <summary>
        /// Each object receives the editor's current defaults. Number also receives the next free
        /// number, and Blur receives the shared blurred-image provider. None and any unmapped tool
        /// yield null.
        /// </summary>
        private VisualObjectVM CreateVisualObject(DrawingTool tool, OverlayWindowVM overlayWindowVM)
        {
            return tool switch
            {
                DrawingTool.Arrow => new ArrowObjectVM(overlayWindowVM, stateManager, selectionManager, undoManager, LineThickness, Color),
                DrawingTool.Line => new LineObjectVM(overlayWindowVM, stateManager, selectionManager, undoManager, LineThickness, Color),
                DrawingTool.Pensil => new PensilObjectVM(overlayWindowVM, stateManager, selectionManager, undoManager, LineThickness, Color),
                DrawingTool.Marker => new MarkerObjectVM(overlayWindowVM, stateManager, selectionManager, undoManager, LineThickness, Color),
                DrawingTool.Rectangle => new RectangleObjectVM(overlayWindowVM, stateManager, selectionManager, undoManager, LineThickness, Color),
                DrawingTool.Oval => new OvalObjectVM(overlayWindowVM, stateManager, selectionManager, undoManager, LineThickness, Color),
                DrawingTool.Text => new TextObjectVM(overlayWindowVM, stateManager, selectionManager, undoManager, LineThickness, Color),
                DrawingTool.Number => new NumberObjectVM(overlayWindowVM, stateManager, selectionManager, undoManager, LineThickness, Color, GetNextNumberValue()),
                DrawingTool.Blur => new BlurObjectVM(overlayWindowVM, stateManager, selectionManager, undoManager, LineThickness, Color, blurredImageProvider),
                _ => null
            };
        }

        private void RecreateFloatingObjects()
        {
            // Does nothing when no tool is selected, so existing previews stay as they are.
            if (drawingWindowVM.SelectedTool is not DrawingTool.None)
            {
                foreach (var window in overlayWindowManager.Windows)
                {
                    var viewModel = (window.DataContext as OverlayWindowVM);
                    VisualObjectVM visualObject = CreateVisualObject(drawingWindowVM.SelectedTool, viewModel);
                    visualObject.NeedsInteractiveDrawing = false;
                    // Each preview is placed at the cursor position relative to its own window.
                    var cursorPosition = Mouse.GetPosition(window);
                    visualObject.UpdateFloatingObjectPosition(cursorPosition);
                    viewModel.FloatingObject = visualObject;
                }
            }
        }

        #endregion

        /// <summary>
        /// Returns the smallest positive number that no NumberObjectVM in any window uses. With 1,
        /// 2 and 4 in use it returns 3, so gaps left by deleted numbers are filled first.
        /// </summary>
        private int GetNextNumberValue()
        {
            var usedNumbers = new HashSet<int>();

            foreach (var window in overlayWindowManager.Windows)
            {
                var viewModel = (window.DataContext as OverlayWindowVM);
                usedNumbers.UnionWith(viewModel.VisualObjects.OfType<NumberObjectVM>().Select(x => x.Number));
            }

            // Size of used set is not larger than int.MaxValue so look for number and return it.

            int number = 1;
            while (usedNumbers.Contains(number))
            {
                number++;
            }

            return number;
        }
    }
}
