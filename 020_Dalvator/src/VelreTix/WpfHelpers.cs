using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace VelreTix
{
    public static class WpfHelpers
    {
        /// <summary>
        /// Finds a Child of a given item in the visual tree. 
        /// </summary>
        /// <param name="parent">A direct parent of the queried item.</param>
        /// <typeparam name="T">The type of the queried item.</typeparam>
        /// <param name="childName">x:Name or Name of child. </param>
        /// <returns>The first child item that matches the submitted type parameter. 
        /// If not matching item can be found, 
        /// null is being returned.</returns>
        public static T FindChild<T>(this DependencyObject parent, string childName)
           where T : DependencyObject
        {
            // Confirm parent is valid. 
            if (parent == null) return null;

            // Depth-first search. A child not of type T is searched inside before its later
            // siblings. A T child with another name is neither returned nor searched inside, and a
            // null or empty name returns the first T found.
            T foundChild = null;
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                // If the child is not of the request child type child
                if (!(child is T))
                {
                    //recursively drill down the tree
                    foundChild = FindChild<T>(child, childName);

                    // If the child is found, break so we do not overwrite the found child. 
                    if (foundChild != null) break;
                }
                else if (!string.IsNullOrEmpty(childName))
                {
                    var frameworkElement = child as FrameworkElement;
                    // If the child's name is set for search
                    if (frameworkElement != null && frameworkElement.Name == childName)
                    {
                        // if the child's name is of the request name
                        foundChild = (T)child;
                        break;
                    }
                }
                else
                {
                    // child element found.
                    foundChild = (T)child;
                    break;
                }
            }

            return foundChild;
        }

        /// <summary>
        /// Closes an open combo drop-down when the click is outside both the combo and its list.
        /// </summary>
        public static void FixComboBoxOutClick(object sender, MouseButtonEventArgs e)
        {
            if (sender is ComboBox cb)
            {
                Point p = Mouse.GetPosition(cb);
                // Positions are relative to the combo, so outside means negative or past its
                // actual size.
                bool outOfCb = p.X < 0 || (p.Y < 0 || p.X > cb.ActualWidth || p.Y > cb.ActualHeight);

                if (outOfCb)
                {
                    // The combo's visual tree must contain a Popup, or this throws.
                    var child = cb.FindChild<Popup>(null).Child;
                    p = Mouse.GetPosition(child);
                    bool overListDrowDown = p.X >= 0 && p.Y >= 0 && p.X <= child.RenderSize.Width && p.Y <= child.RenderSize.Height;
                    if (!overListDrowDown)
                    {
                        cb.IsDropDownOpen = false;
                    }
                }
            }
        }

        /// <summary>
        /// Shifts srcRect into dstRect without resizing it. When src is wider, the right-edge shift
        /// runs last and wins. For example, src 0..50 in dst 10..40 becomes 10..60, then -10..40.
        /// </summary>
        public static Rect MoveInsideRect(this Rect srcRect, Rect dstRect)
        {
            if (srcRect.Left < dstRect.Left)
                srcRect.Offset(dstRect.Left - srcRect.Left, 0);
            if (srcRect.Right > dstRect.Right)
                srcRect.Offset(dstRect.Right - srcRect.Right, 0);

            if (srcRect.Top < dstRect.Top)
                srcRect.Offset(0, dstRect.Top - srcRect.Top);
            if (srcRect.Bottom > dstRect.Bottom)
                srcRect.Offset(0, dstRect.Bottom - srcRect.Bottom);

            return srcRect;
        }

        /// <summary>
        /// Each coordinate is clamped on its own; a point outside ends up on the edge.
        /// </summary>
        public static Point MoveInsideRect(this Point point, Rect rect)
        {
            if (point.X < rect.Left)
                point.X = rect.Left;
            if (point.X > rect.Right)
                point.X = rect.Right;
            if (point.Y < rect.Top)
                point.Y = rect.Top;
            if (point.Y > rect.Bottom)
                point.Y = rect.Bottom;

            return point;
        }

        /// <summary>
        /// The result spans both converted corners and is in screen pixels.
        /// </summary>
        public static Rect RectToScreen(this Visual visual, Rect rect)
        {
            return new Rect(
                visual.PointToScreen(rect.TopLeft),
                visual.PointToScreen(rect.BottomRight));

        }

        /// <summary>
        /// Converts a horizontal length to screen pixels. With 150% display scaling and no
        /// transforms, 100 gives 150.
        /// </summary>
        public static double ValueToScreen(this Visual visual, double value)
        {
            return visual.PointToScreen(new Point(value, 0)).X
                - visual.PointToScreen(new Point(0, 0)).X;
        }
    }
}
