/*
 * Manages a text annotation on the overlay: its anchor point, text, font size and focus. A click
 * with the tool sets the point and enters EditingText. The view pushes the text when focus leaves,
 * and OnTextChanged turns that into an undo entry, or removes the object when the text is blank.
 * Moves record the start point and z-order so they can be undone. Font size follows line
 * thickness, and focus and the selection frame are recomputed when the overlay's floating object
 * changes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Common;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Dalvator
{
    public partial class TextObjectVM : VisualObjectVM
    {
        /// <summary>
        /// Created afresh by each StartMove; Move and EndMove depend on it having been set there.
        /// </summary>
        private OnePointObjectMovingBehavior movingBehavior;

        [ObservableProperty]
        private Point point;

        [ObservableProperty]
        private string text;

        [ObservableProperty]
        private double fontSize;

        [ObservableProperty]
        private bool focused;

        public TextObjectVM(OverlayWindowVM overlayWindowVM, OverlayWindowStateManager stateManager, SelectionManager selectionManager, UndoManager undoManager, double lineThickness, Color color) : base(overlayWindowVM, stateManager, selectionManager, undoManager, lineThickness, color)
        {
            FloatingCursor = Cursors.None;
            overlayWindowVM.PropertyChanged += OverlayWindowVM_PropertyChanged;
            // The object listens to its own changes so that a new LineThickness recomputes
            // FontSize, and the following call sets the first size.
            PropertyChanged += OnPropertyChanged;
            UpdateProperties();
        }

        #region PropertyChange

        private void OverlayWindowVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(this.OverlayWindowVM.FloatingObject))
            {
                UpdateSelectionProperties();
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(LineThickness))
            {
                UpdateProperties();
            }
        }

        /// <summary>
        /// Blank text removes the object from the overlay. If text existed before, the backing
        /// field is set back to the old text without notification, and a delete entry is recorded.
        /// Blank first text drops the object and records nothing. Non-blank text records an add
        /// entry on the first set; later sets record a text change whose undo and redo go through
        /// the Text setter.
        /// </summary>
        partial void OnTextChanged(string oldValue, string newValue)
        {
            if (string.IsNullOrWhiteSpace(newValue))
            {
                OverlayWindowVM.VisualObjects.Remove(this);
                if(oldValue != null)
                {
                    text = oldValue;
                    undoManager.RegisterAction(new DeleteObjectAction(this, selectionManager));
                }
            }
            else
            {
                if (oldValue == null)
                    undoManager.RegisterAction(new AddObjectAction(this, selectionManager));
                else
                    undoManager.RegisterAction(new ChangeObjectStateAction<TextObjectVM, string>(
                        UndoActionKind.ChangeText,
                        this,
                        oldValue,
                        newValue,
                        (obj, state) => obj.Text = state));
            }
        }

        #endregion PropertyChange

        #region Commands

        [RelayCommand]
        private void StartEdit()
        {
            if (stateManager.State == OverlayWindowState.DrawingToolSelected)
            {
                stateManager.SetState(OverlayWindowState.EditingText, OverlayWindowVM);
            }
        }

        [RelayCommand]
        private void EndEdit()
        {
            if (stateManager.State == OverlayWindowState.EditingText)
            {
                // Removes an object still without visible text when editing ends, then returns to
                // the drawing state.
                if (string.IsNullOrWhiteSpace(Text))
                {
                    OverlayWindowVM.VisualObjects.Remove(this);
                }

                stateManager.SetState(OverlayWindowState.DrawingToolSelected);
            }
        }
        #endregion Commands

        #region TemplateMethods

        public override void Detach()
        {
            base.Detach();
            OverlayWindowVM.PropertyChanged -= OverlayWindowVM_PropertyChanged;
        }

        public override void RescaleCoordinates(double factor)
        {
            Point = Point.Scale(factor);
        }

        protected override void StartDraw(Point mousePosition)
        {
            Point = mousePosition;
        }

        /// <summary>
        /// Finishing the placement click goes straight into text editing instead of back to the
        /// drawing state.
        /// </summary>
        protected override void EndDraw()
        {
            stateManager.SetState(OverlayWindowState.EditingText, OverlayWindowVM);
        }

        protected override void StartMove(Point mousePosition)
        {
            movingBehavior = new OnePointObjectMovingBehavior(Point, mousePosition);
        }

        protected override void Move(Point mousePosition)
        {
            Point = movingBehavior.ProcessMouseMove(mousePosition);
        }

        protected override void EndMove()
        {
            // Only a real change of position is recorded. The entry stores the point and z-index
            // from before and after the move, and its last delegate rescales the stored point by a
            // factor, as RescaleCoordinates does.
            if (Point != movingBehavior.InitialPoint)
            {
                undoManager.RegisterAction(
                new ChangeObjectStateAction<TextObjectVM, (Point, int)>(
                    UndoActionKind.Move,
                    this,
                    (movingBehavior.InitialPoint, oldZIndex),
                    (Point, newZIndex),
                    (obj, state) =>
                    {
                        obj.Point = state.Item1;
                        obj.SetZIndex(state.Item2);
                    },
                    false,
                    (state, factor) => (state.Item1.Scale(factor), state.Item2)));
            }
        }

        protected override void MoveInFloatingMode(Point mousePosition) => Point = mousePosition;

        #endregion TemplateMethods

        private void UpdateProperties()
        {
            FontSize = CalculateFontSize(LineThickness);
        }

        protected override void UpdateSelectionProperties()
        {
            var isSelected = selectionManager.SelectedObject == this;
            // Focus is requested only while this object is selected and being edited. The frame
            // shows while it is selected in the drawing, drawing-object or editing states, or at
            // any time while it floats.
            Focused = isSelected && stateManager.State == OverlayWindowState.EditingText;
            SelectionVisible = (isSelected && stateManager.State.In(OverlayWindowState.DrawingToolSelected, OverlayWindowState.DrawingObject, OverlayWindowState.EditingText)) || IsFloating;
        }

        /// <summary>
        /// Maps thickness 2–60 onto font size 14–130 along a power curve with exponent 1.5, then
        /// rounds. Example: thickness 31 gives 0.5, and 0.5^1.5 ≈ 0.354; 14 + 116 × 0.354 ≈ 55.0,
        /// so the result is 55.
        /// </summary>
        private static double CalculateFontSize(double lineThickness)
        {
            double minFontSize = 14;
            double maxFontSize = 130;
            double minThickness = 2;
            double maxThickness = 60;
            double exponent = 1.5;
            double normalizedThickness = (lineThickness - minThickness) / (maxThickness - minThickness);
            return Math.Round(minFontSize + (maxFontSize - minFontSize) * Math.Pow(normalizedThickness, exponent));
        }
    }
}
