using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace VelreTix
{
    /// <summary>
    /// Базовая модель представления для объектов, которые можно рисовать, перемещать или выбирать.
    /// </summary>
    public abstract partial class VisualObjectVM : FloatingObjectVM
    {
        /// <summary>
        /// Состояние редактора.
        /// </summary>
        protected readonly OverlayWindowStateManager stateManager;
        /// <summary>
        /// Менеджер выделения.
        /// </summary>
        protected readonly SelectionManager selectionManager;
        /// <summary>
        /// Менеджер отмены.
        /// </summary>
        protected readonly UndoManager undoManager;
        /// <summary>
        /// Старая позиция по Z.
        /// </summary>
        protected int oldZIndex;
        /// <summary>
        /// Новая позиция по Z.
        /// </summary>
        protected int newZIndex;
        /// <summary>
        /// Признак перетаскивания.
        /// </summary>
        protected bool isDragging;
        /// <summary>
        /// Толщина линии.
        /// </summary>
        [ObservableProperty]
        private double lineThickness;
        /// <summary>
        /// Эффективная толщина линии.
        /// </summary>
        [ObservableProperty]
        private double effectiveLineThickness;
        /// <summary>
        /// Цвет.
        /// </summary>
        [ObservableProperty]
        private Color color;
        /// <summary>
        /// Курсор.
        /// </summary>
        [ObservableProperty]
        private Cursor cursor;
        /// <summary>
        /// Видимость выделения.
        /// </summary>
        [ObservableProperty]       
        private bool selectionVisible;
        /// <summary>
        /// Признак, что можно управлять выделением.
        /// </summary>
        [ObservableProperty]
        private bool selectionHitTestEnabled;

        /// <summary>
        /// Признак, что объект пустой.
        /// </summary>
        protected virtual bool IsEmpty => false;
        /// <summary>
        /// Признак, что требуется интерактивное рисование.
        /// </summary>
        public bool NeedsInteractiveDrawing { get; set; } = true;

        protected VisualObjectVM(OverlayWindowVM overlayWindowVM,
            OverlayWindowStateManager stateManager, SelectionManager selectionManager, UndoManager undoManager,
            double lineThickness, Color color) : base(overlayWindowVM)
        {
            this.stateManager = stateManager;
            this.selectionManager = selectionManager;
            this.undoManager = undoManager;
            this.lineThickness = lineThickness;
            this.color = color;
            effectiveLineThickness = GetEffectiveLineThickness();

            // Подписываемся на события.
            stateManager.StateChanged += StateManager_StateChanged;
            selectionManager.SelectedObjectChanged += SelectionManager_SelectedObjectChanged;
        }

        /// <summary>
        /// Обрабатывает событие изменения состояния.
        /// </summary>
        private void StateManager_StateChanged(object sender, EventArgs e)
        {
            UpdateSelectionProperties();
            UpdateCursor();
        }

        /// <summary>
        /// Обрабатывает событие изменения выбранного объекта.
        /// </summary>
        private void SelectionManager_SelectedObjectChanged(object sender, EventArgs e)
        {
            UpdateSelectionProperties();
        }

        [RelayCommand]
        private void StartDraw(MouseButtonEventArgs e)
        {
            if (stateManager.State == OverlayWindowState.DrawingToolSelected)
            {
                // Сразу захватываем мышь для текущего элемента.
                CaptureMouse(e.Source as UIElement);

                // isDragging ties the press, the moves and the release to this object. Draw and
                // EndDraw ignore mouse events unless it is set.
                isDragging = true;
                // The state changes before Select, so selection handlers already see
                // DrawingObject. Thickness and colour changes in that state register no undo
                // actions.
                stateManager.SetState(OverlayWindowState.DrawingObject, OverlayWindowVM);
                selectionManager.Select(this);
                // Positions are taken relative to null, which means relative to the root of the
                // window, so all objects share one coordinate space.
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
                // EndDraw runs before the capture is released, so the subclass finishes with the
                // same mouse routing it had while drawing.
                EndDraw();

                // Высвобождаем мышь.
                (e.Source as UIElement)!.ReleaseMouseCapture();
                e.Handled = true;
            }
        }

        [RelayCommand]
        private void StartMove(MouseButtonEventArgs e)
        {
            // A move may also start while text is being edited. ReadyToMoveObject then ends the
            // editing state.
            if (stateManager.State.In(OverlayWindowState.DrawingToolSelected, OverlayWindowState.EditingText))
            {
                // Сразу захватываем мышь для текущего элемента.
                CaptureMouse(e.Source as UIElement);

                isDragging = true;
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
                // The switch to MovingObject happens on the first mouse move after the press. A
                // press and release with no movement never changes the stacking order.
                stateManager.SetState(OverlayWindowState.MovingObject, OverlayWindowVM);

                // Захватываем мышь для текущего элемента.
                CaptureMouse(e.Source as UIElement);
                // GetInsertZIndex() - 1 is the last index in the base class, so the dragged object
                // is drawn above all the others. For 5 objects the index is 4.
                newZIndex = GetInsertZIndex() - 1;
                // The old index is kept for the undo entry that EndMove registers.
                oldZIndex = SetZIndex(newZIndex);
            }

            // This is not an else branch, so the very first move event both lifts the object and
            // moves it.
            if (stateManager.State == OverlayWindowState.MovingObject && isDragging)
            {
                Move(e.GetPosition(null));
                e.Handled = true;
            }
        }

        [RelayCommand]
        private void EndMove(MouseButtonEventArgs e)
        {
            if (stateManager.State.In(OverlayWindowState.ReadyToMoveObject, OverlayWindowState.MovingObject) && isDragging)
            {
                isDragging = false;
                EndMove();
                // State returns to DrawingToolSelected only after EndMove, so the subclass still
                // sees the moving state while it registers undo.
                stateManager.SetState(OverlayWindowState.DrawingToolSelected);

                // Высвобождаем мышь.
                (e.Source as UIElement)!.ReleaseMouseCapture();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Выполняет действия после формирования визуального представления.
        /// </summary>
        /// <param name="mainElement">Главный элемент, который показывает изображение.</param>
        public void OnViewReady(UIElement mainElement)
        {
            // Проверяем необходимость интерактивного рисования.
            if (!NeedsInteractiveDrawing)
                return;

            // Имитируем событие начала рисования.
            var args = new MouseButtonEventArgs(
                Mouse.PrimaryDevice,
                Environment.TickCount,
                MouseButton.Left
            )
            {
                RoutedEvent = UIElement.MouseLeftButtonDownEvent,
                Source = mainElement
            };
            // A synthetic left-button press from the main element starts drawing at once, without
            // a click on the new object.
            StartDrawCommand.Execute(args);
            // The flag is cleared so that a second OnViewReady, for example after the view is
            // rebuilt, does not start another drawing.
            NeedsInteractiveDrawing= false;
        }

        /// <summary>
        /// Возвращает положение для вставки по порядку проявления.
        /// </summary>
        /// <returns>Положение для вставки.</returns>
        public virtual int GetInsertZIndex()
        {
            // Count is one past the last index. Callers that move an existing object subtract one.
            return OverlayWindowVM.VisualObjects.Count;
        }

        public override string ToString()
        {
            // Убираем постфикс "ObjectVM".
            return GetType().Name.Replace("ObjectVM", "");
        }

        /// <summary>
        /// Выполняет действия при захвате мыши.
        /// </summary>
        /// <param name="mousePosition">Положение мыши.</param>
        protected virtual void StartDraw(Point mousePosition)
        {
        }

        /// <summary>
        /// Выполняет действия при перемещении мыши.
        /// </summary>
        /// <param name="mousePosition">Положение мыши.</param>
        protected virtual void Draw(Point mousePosition)
        {
        }

        /// <summary>
        /// Выполняет действия при освобождении мыши.
        /// </summary>
        protected virtual void EndDraw()
        {
            // Selection is cleared and the tool state restored before the empty check, so handlers
            // of these events still see the object in the collection.
            selectionManager.Select(null);
            stateManager.SetState(OverlayWindowState.DrawingToolSelected);

            // Если объект пустой, удаляем, иначе фиксируем.
            if (IsEmpty)
                OverlayWindowVM.VisualObjects.Remove(this);
            else
                // Регистрируем действие для отмены добавления объекта.
                undoManager.RegisterAction(new AddObjectAction(this, selectionManager));
        }

        /// <summary>
        /// Выполняет действия при захвате мыши c целью перемещения.
        /// </summary>
        /// <param name="mousePosition">Положение мыши.</param>
        protected virtual void StartMove(Point mousePosition)
        {
        }

        /// <summary>
        /// Выполняет действия при перемещении мыши.
        /// </summary>
        /// <param name="mousePosition">Положение мыши.</param>
        protected virtual void Move(Point mousePosition)
        {
        }

        /// <summary>
        /// Выполняет действия при освобождении мыши c целью перемещения.
        /// </summary>
        protected virtual void EndMove()
        {
        }

        /// <summary>
        /// Актуализирует свойства выделения
        /// </summary>
        protected virtual void UpdateSelectionProperties()
        {
            bool selected = ReferenceEquals(selectionManager.SelectedObject, this);
            // Subclasses that override this replace the whole rule. TextObjectVM widens the set of
            // states that show the selection.
            SelectionVisible = selected && stateManager.State == OverlayWindowState.DrawingToolSelected;
            SelectionHitTestEnabled = selected;
        }

        /// <summary>
        /// Актуализирует свойства сурсора
        /// </summary>
        protected virtual void UpdateCursor()
        {
            switch (stateManager.State)
            {
                case OverlayWindowState.DrawingObject:
                    // While drawing, the object shows its own FloatingCursor, which TextObjectVM
                    // sets to Cursors.None.
                    Cursor = FloatingCursor;
                    break;

                case OverlayWindowState.DrawingToolSelected or OverlayWindowState.ReadyToMoveObject or
                    OverlayWindowState.MovingObject or OverlayWindowState.EditingText:
                    Cursor = Cursors.Arrow;
                    break;

                default:
                    // States not listed here set Cursor to null, so the object sets no cursor of
                    // its own in them.
                    Cursor = null;
                    break;
            }
        }

        /// <summary>
        /// Захватывает текущий элемент.
        /// </summary>
        /// <param name="element">Текущий элемент, который нужно захватить.</param>
        protected void CaptureMouse(UIElement element)
        {
            // Захватываем текущий элемент.
            element.CaptureMouse();

            // Откладываем выполнение захвата мыши. Иначе, если выполнить его сразу же,
            // иногда не получается захватить мышь.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new Action(() => 
                element.CaptureMouse()));
        }

        /// <summary>
        /// Присоединяет объект к позиции.
        /// </summary>
        /// <param name="newZIndex">Новый индекс в списке элементов.</param>
        /// <returns>Старый индекс в списке элементов.</returns>
        protected int SetZIndex(int newZIndex)
        {
            int oldZIndex = OverlayWindowVM.VisualObjects.IndexOf(this);

            // Out-of-range targets, or an object not in the collection, leave the order unchanged.
            // The returned index is then -1 for an object that is not in the collection.
            if (oldZIndex >= 0 && newZIndex >= 0 &&
                newZIndex < OverlayWindowVM.VisualObjects.Count)
                // Перемещаем объект из существующей позиции в новую.
                OverlayWindowVM.VisualObjects.Move(oldZIndex, newZIndex);
            return oldZIndex;
        }

        /// <summary>
        /// Возвращает эффективную толщину линии.
        /// </summary>
        /// <returns>Эффективная толщина линии.</returns>
        protected virtual double GetEffectiveLineThickness()
        {
            return LineThickness;
        }

        // Событие изменения толщины линии.
        partial void OnLineThicknessChanged(double oldValue, double newValue)
        {
            // Актуализируем свойство.
            EffectiveLineThickness = GetEffectiveLineThickness();

            // Listeners of the selection see the new thickness, for example a toolbar that mirrors
            // the selected object.
            if (ReferenceEquals(selectionManager.SelectedObject, this))
                // Если объект выбран, запускаем событие.
                selectionManager.RaiseSelectedObjectChanged();

            // Регистрируем действие отмены.
            if (stateManager.State != OverlayWindowState.DrawingObject &&
                !IsFloating)
                // Если рисуем объект, ничего не делаем.
                undoManager.RegisterAction(
                    new ChangeObjectStateAction<VisualObjectVM, double>(UndoActionKind.ChangeLineThickness, this, oldValue,
                    newValue, (obj, state) =>
                    {
                        // Assigning through the property on undo raises this handler again. The
                        // state check and the last ChangeObjectStateAction argument decide whether
                        // that registers a new action.
                        obj.LineThickness = state;
                    }, true));
        }

        // Событие изменения цвета.
        partial void OnColorChanged(Color oldValue, Color newValue)
        {
            if (ReferenceEquals(selectionManager.SelectedObject, this))
                // Если объект выбран, запускаем событие.
                selectionManager.RaiseSelectedObjectChanged();

            // Регистрируем действие отмены.
            if (stateManager.State != OverlayWindowState.DrawingObject &&
                !IsFloating)
                // Если рисуем объект, ничего не делаем.
                undoManager.RegisterAction(
                    new ChangeObjectStateAction<VisualObjectVM, Color>(UndoActionKind.ChangeColor, this, oldValue, newValue,
                    (obj, state) => obj.Color = state));
        }
    }
}
