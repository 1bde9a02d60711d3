/*
 * A panel window the user can drag with the left mouse button. After a drag that really moves it,
 * the panel is pushed into optional per-monitor bounds, and its reference point is stored together
 * with the monitor name as an offset from that monitor's origin. RestoreDraggedPosition later puts
 * the panel back at that offset on a monitor with the same name, and does nothing if no such
 * monitor exists. Subclasses choose the panel area and its reference point by overriding PanelRect
 * and GetPanelReferencePoint.
 */
using Common;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Dalvator {
    public class DraggablePanelWindow : PanelWindow {
        private string? draggedMonitorName;
        private Point draggedRelativePoint;

        public bool IsDragMoving { get; private set; }

        public bool HasDraggedPosition {
            get {
                return draggedMonitorName != null;
            }
        }

        public Func<MonitorInfo, Rect>? PlacementBoundsProvider { get; set; }

        /// <summary>
        /// In the window's own coordinates; the default covers the whole window.
        /// </summary>
        public virtual Rect PanelRect {
            get {
                return new Rect(0, 0, ActualWidth, ActualHeight);
            }
        }

        public event EventHandler? DragMoveFinished;

        public virtual Point GetPanelReferencePoint(Rect panelRect) {
            return panelRect.Location;
        }

        public Rect GetPanelScreenRect() {
            return this.RectToScreen(PanelRect);
        }

        /// <summary>
        /// The reference point is in screen pixels and the panel's local reference point is scaled
        /// by the monitor factor: target (1000,500), local point (10,20) and scale 1.5 put the
        /// window at (985,470).
        /// </summary>
        public void PlacePanel(Point referencePoint, MonitorInfo monitor) {
            var monitorScaleFactor = monitor.GetScaleFactor();
            var panelReferencePoint = GetPanelReferencePoint(PanelRect);

            this.SetPositionAcrossDpi(new Point(
                referencePoint.X - panelReferencePoint.X * monitorScaleFactor,
                referencePoint.Y - panelReferencePoint.Y * monitorScaleFactor
            ));

            MovePanelInsideBounds(monitor);
        }

        public void MovePanelInsideBounds(MonitorInfo monitor) {
            // Without a provider, or when it returns null, the panel is not clamped.
            var boundingRect = PlacementBoundsProvider?.Invoke(monitor);
            if (boundingRect != null) {
                MovePanelInsideRect(boundingRect.Value);
            }
        }

        public void ForgetDraggedPosition() {
            draggedMonitorName = null;
        }

        public void RestoreDraggedPosition() {
            var monitor = draggedMonitorName != null
                ? VirtualScreen.GetMonitors().FirstOrDefault(x => x.MonitorName == draggedMonitorName)
                : null;
            if (monitor == null) {
                return;
            }

            var origin = monitor.GetRectangle().Location;
            PlacePanel(
                new Point(origin.X + draggedRelativePoint.X, origin.Y + draggedRelativePoint.Y),
                monitor
            );
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
            base.OnMouseLeftButtonDown(e);

            var oldLocation = this.GetScreenRect().Location;

            IsDragMoving = true;
            try {
                // DragMove returns only when the mouse button is released, so IsDragMoving stays
                // true for the whole drag.
                DragMove();
            } finally {
                IsDragMoving = false;
            }

            var newLocation = this.GetScreenRect().Location;
            // A click without movement neither raises the event nor replaces the remembered
            // position.
            if (newLocation == oldLocation) {
                return;
            }

            // Raised before clamping, so handlers see the position where the user dropped the
            // panel.
            DragMoveFinished?.Invoke(this, EventArgs.Empty);

            var monitor = this.GetMonitor();
            MovePanelInsideBounds(monitor);

            var origin = monitor.GetRectangle().Location;
            // Read after clamping, so the stored offset matches where the panel actually ended up.
            var referencePoint = PointToScreen(GetPanelReferencePoint(PanelRect));

            draggedMonitorName = monitor.MonitorName;
            draggedRelativePoint = new Point(referencePoint.X - origin.X, referencePoint.Y - origin.Y);
        }

        /// <summary>
        /// Shifts the whole window by the same delta MoveInsideRect applied to the panel rectangle;
        /// nothing moves if the panel already fits.
        /// </summary>
        private void MovePanelInsideRect(Rect boundingRect) {
            var panelRect = GetPanelScreenRect();
            var newRect = panelRect.MoveInsideRect(boundingRect);
            if (newRect.Location == panelRect.Location) {
                return;
            }

            var panelLocationOnScreen = PointToScreen(new Point(0, 0));
            this.SetPosition(new Point(
                panelLocationOnScreen.X + newRect.X - panelRect.X,
                panelLocationOnScreen.Y + newRect.Y - panelRect.Y
            ));
        }
    }
}
