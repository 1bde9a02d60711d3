/*
 * Models a text annotation on the overlay: a position, its text, and a font size derived from the
 * line thickness, plus a design-time subclass filled with sample values. Drawing places the text
 * at the click point and then switches the shared state manager into text editing. Moving creates
 * a one-point moving behavior in StartMove, which Move and EndMove then read, so those calls must
 * come in that order. Text changes drive undo: the first non-empty text registers an add, later
 * edits register a text change, and clearing the text deletes the object.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace VelreTix
{
    /// <summary>
    /// Element text.
    /// </summary>
    public partial class TextObjectVM : VisualObjectVM
    {
        /// <summary>
        /// Поведение при перемещении.
        /// </summary>
        private OnePointObjectMovingBehavior movingBehavior;
        /// <summary>
        /// Положение.
        /// </summary>
        [ObservableProperty]
        private Point point = new Point();
        /// <summary>
        /// Текст.
        /// </summary>
        [ObservableProperty]
        private string text;
        /// <summary>
        /// Размер шрифта.
        /// </summary>
        [ObservableProperty]
        private double fontSize;
        /// <summary>
        /// Фокус.
        /// </summary>
        [ObservableProperty]
        private bool focused;

        public TextObjectVM(OverlayWindowVM overlayWindowVM,
            OverlayWindowStateManager stateManager, SelectionManager selectionManager, UndoManager undoManager,
            double lineThickness, Color color)
            : base(overlayWindowVM, stateManager, selectionManager, undoManager, lineThickness, color)
        {
            // While the state is DrawingObject, the base UpdateCursor copies FloatingCursor into
            // Cursor, so no cursor is shown while a text is being placed.
            FloatingCursor = Cursors.None;

            // Подписываемся на события.
            overlayWindowVM.PropertyChanged += OverlayWindowVM_PropertyChanged;
            PropertyChanged += OnPropertyChanged;

            // The handler only reacts to later LineThickness changes, so the font size for the
            // initial thickness is computed here.
            UpdateProperties();
        }

        private void OverlayWindowVM_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // SelectionVisible depends on IsFloating, so selection properties are recomputed
            // whenever the overlay's floating object changes.
            if (e.PropertyName == "FloatingObject")
                // Реагируем на изменения свойств.
                UpdateSelectionProperties();
        }

        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(LineThickness))
                // Реагируем на изменения свойств.
                UpdateProperties();
        }

        [RelayCommand]
        private void StartEdit()
        {
            if (stateManager.State == OverlayWindowState.DrawingToolSelected)
                // Переводим в режим редактирования.
                stateManager.SetState(OverlayWindowState.EditingText, OverlayWindowVM);
        }

        [RelayCommand]
        private void EndEdit()
        {
            if (stateManager.State == OverlayWindowState.EditingText)
            {
                // Covers text that was never typed (still null), which OnTextChanged never sees,
                // so an untouched text object is dropped on leaving edit mode.
                if (string.IsNullOrWhiteSpace(Text))
                    // Удаляем пустой объект.
                    OverlayWindowVM.VisualObjects.Remove(this);

                // Выходим в режим выбора инструмента.
                stateManager.SetState(OverlayWindowState.DrawingToolSelected);
            }
        }

        protected override void StartDraw(Point mousePosition)
        {
            // Only the anchor point is recorded; there is no Draw override, so dragging does not
            // resize the text.
            Point = mousePosition;
        }

        /// <summary>
        /// Replaces the base EndDraw entirely: selection is kept, no add is registered, and the
        /// object is not removed here. The add is registered later by OnTextChanged, and the
        /// selected object becomes Focused once the state is EditingText.
        /// </summary>
        protected override void EndDraw()
        {
            // Переводим в режим редактирования.
            stateManager.SetState(OverlayWindowState.EditingText, OverlayWindowVM);
        }

        protected override void StartMove(Point mousePosition)
        {
            // Keeps the object's start point and the grab point, so Move can preserve the offset
            // between them and EndMove can compare against InitialPoint.
            movingBehavior = new OnePointObjectMovingBehavior(Point, mousePosition);
        }

        protected override void Move(Point mousePosition)
        {
            Point = movingBehavior.ProcessMouseMove(mousePosition);
        }

        protected override void EndMove()
        {
            // A click without a drag leaves Point unchanged and registers nothing. oldZIndex and
            // newZIndex were set by the base Move when the drag first entered MovingObject.
            if (Point != movingBehavior.InitialPoint)
                // Регистрируем действие отмены.
                undoManager.RegisterAction(
                    new ChangeObjectStateAction<TextObjectVM, (Point point, int zIndex)>(UndoActionKind.Move, this,
                    (movingBehavior.InitialPoint, oldZIndex),
                    (Point, newZIndex),
                    (obj, state) =>
                    {
                        // Undo and redo restore the position and the z-order together.
                        obj.Point = state.point;
                        obj.SetZIndex(state.zIndex);
                    }));
        }

        protected override void MoveInFloatingMode(Point mousePosition)
        {
            // In floating mode the text's anchor follows the cursor exactly, with no grab offset.
            Point = mousePosition;
        }

        /// <summary>
        /// Актуализирует свойства.
        /// </summary>
        private void UpdateProperties()
        {
            FontSize = CalculateFontSize(LineThickness);
        }

        protected override void UpdateSelectionProperties()
        {
            bool selected = ReferenceEquals(selectionManager.SelectedObject, this);
            // Keyboard focus is given only to the selected object while text is being edited.
            Focused = selected && stateManager.State == OverlayWindowState.EditingText;
            // Unlike the base version, the selection stays visible during drawing and editing, and
            // always while floating, even if the object is not selected; SelectionHitTestEnabled
            // is left unchanged.
            SelectionVisible = (selected && stateManager.State.In(OverlayWindowState.DrawingToolSelected,
                OverlayWindowState.DrawingObject, OverlayWindowState.EditingText)) || IsFloating;
        }

        /// <summary>
        /// Рассчитывает размер шрифта.
        /// </summary>
        /// <param name="lineThickness">Толщина линии.</param>
        /// <returns>Размер шрифта.</returns>
        private static double CalculateFontSize(double lineThickness)
        {
            // Maps thickness along a power curve. For example, 2 gives normalized 0 and size 14;
            // 60 gives 1 and size 130; 31 gives 0.5, and 0.5^1.5 ≈ 0.354, so 14 + 116·0.354 ≈
            // 55.01, rounded to 55.
            double minFontSize = 14;
            double maxFontSize = 130;
            double minLineThickness = 2;
            double maxLineThickness = 60;
            double exponent = 1.5; // Степень для нелинейности
                                   // Преобразуем lineThickness в диапазоне [2, 60] в [0, 1]
            double normalized = (lineThickness - minLineThickness) / (maxLineThickness - minLineThickness);
            // Применяем нелинейный (степенной) рост
            return Math.Round(minFontSize + (maxFontSize - minFontSize) * Math.Pow(normalized, exponent));
        }

        // Событие изменения текста.
        partial void OnTextChanged(string oldValue, string newValue)
        {
            // Регистрируем действие отмены.
            if (string.IsNullOrWhiteSpace(newValue))
            {
                // Если текст пустой, удаляем объект.
                OverlayWindowVM.VisualObjects.Remove(this);

                // A null old value means the object was never committed, so it is dropped without
                // an undo entry. Otherwise the backing field is reset without raising change
                // notifications, so the restored object reappears with its previous text.
                if (oldValue != null)
                {
                    // Восстанавливаем объект, если он редактировался.
                    text = oldValue;

                    // Регистрируем действие для отмены удаления объекта.
                    undoManager.RegisterAction(new DeleteObjectAction(this, selectionManager));
                }
            }
            else
                if (oldValue == null)
                // Регистрируем действие для отмены добавления объекта.
                undoManager.RegisterAction(new AddObjectAction(this, selectionManager));
            else
                undoManager.RegisterAction(
                    new ChangeObjectStateAction<TextObjectVM, string>(UndoActionKind.ChangeText, this,
                        oldValue!,
                        newValue,
                      (obj, state) => obj.Text = state));
        }
    }

    /// <summary>
    /// Элемент с текстом, предназначенный только для разработки.
    /// </summary>
    public class TextObjectDesignVM : TextObjectVM
    {
        /// <summary>
        /// Создает экземпляр.
        /// </summary>
        public TextObjectDesignVM() :
            base(new OverlayWindowVM(new(), new AreaSelectionManager(), null!, 1, null!),
                new OverlayWindowStateManager(), new SelectionManager(), new(null!), 20, System.Windows.Media.Colors.Green)
        {
            Point = new Point(20, 10);
            // Setting text from null goes through OnTextChanged and registers an add action with
            // the design-time undo manager.
            Text = "Test";
            SelectionVisible = true;
        }
    }
}
