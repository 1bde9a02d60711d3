/*
 * Holds one selected rectangle in the owning overlay window's own coordinates, together with that
 * window's view model, and converts it to screen pixels on request. SetArea and Clear are the only
 * writers, and each real change raises AreaChanged once. The visible variants first clip the area
 * to the window's observed size. Every screen conversion gives an empty Rectangle when there is no
 * owner or its visual has no presentation source.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Media;

namespace Dalvator
{
    public class AreaSelectionManager
    {
        public event EventHandler AreaChanged;

        public Rect Area { get; private set; }

        public OverlayWindowVM Owner { get; private set; }

        public bool HasArea => Area.Width > 0 && Area.Height > 0;

        public bool HasVisibleArea
        {
            get
            {
                Rect area = GetVisibleArea();
                return area.Width > 0 && area.Height > 0;
            }
        }

        /// <summary>
        /// Clips Area to the window bounds, which start at 0,0. Example: Area 100,50 300x200 in a
        /// 250x200 window gives 100,50 150x150. When there is no overlap, Rect.Intersect returns
        /// Rect.Empty, and this method reports that as the all-zero default instead.
        /// </summary>
        public Rect GetVisibleArea()
        {
            if (Owner is null)
            {
                return default;
            }

            Rect intersect = Rect.Intersect(
                Area,
                new Rect(
                    0,
                    0,
                    Owner.WindowObservedWidth,
                    Owner.WindowObservedHeight));

            if (intersect != Rect.Empty)
            {
                return intersect;
            }

            return default;
        }

        public Rectangle GetAreaInScreenCoordinates()
        {
            return RectToScreen(Area);
        }

        /// <summary>
        /// Subtracts the screen position of the visual's top-left corner. A window at 1920,100
        /// turns a screen area at 1930,110 into 10,10.
        /// </summary>
        public Rectangle GetAreaInRelativeScreenCoordinates()
        {
            if (!CanConvertToScreen)
            {
                return default;
            }

            Rectangle result = RectToScreen(Area);
            System.Drawing.Point screenLocation = Owner.Visual.PointToScreen(new System.Windows.Point(0, 0)).ToIntPoint();
            result.Offset(-screenLocation.X, -screenLocation.Y);
            return result;
        }

        public Rectangle GetVisibleAreaInScreenCoordinates()
        {
            Rect area = GetVisibleArea();
            return area == default ? default : RectToScreen(area);
        }

        /// <summary>
        /// Rect.Empty is rejected. A null owner is allowed only for an area with no width or
        /// height, which is how Clear resets. An identical area and owner raises no event.
        /// </summary>
        public void SetArea(Rect area, OverlayWindowVM owner)
        {
            if (area == Rect.Empty)
            {
                throw new ArgumentException(nameof(Rect.Empty), nameof(area));
            }

            if (owner is null && area.Width > 0 && area.Height > 0)
            {
                throw new ArgumentNullException(nameof(owner));
            }

            if (area == Area && owner == Owner)
            {
                return;
            }

            Area = area;
            Owner = owner;

            AreaChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Clear()
        {
            SetArea(default, null);
        }

        /// <summary>
        /// WPF cannot map a visual to the screen without a presentation source, so every conversion
        /// checks this first.
        /// </summary>
        private bool CanConvertToScreen
        {
            get
            {
                return Owner is not null && PresentationSource.FromVisual(Owner.Visual) is not null;
            }
        }

        private Rectangle RectToScreen(Rect rect)
        {
            if (!CanConvertToScreen)
            {
                return default;
            }

            return Owner.Visual.RectToScreen(rect).ToRectangle();
        }
    }
}
