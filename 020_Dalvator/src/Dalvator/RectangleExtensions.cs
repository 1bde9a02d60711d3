/*
 * Converts a System.Drawing.Rectangle to a WPF Rect with the same integer position and size.
 */
using System.Drawing;
using System.Windows;

namespace Dalvator
{
    public static class RectangleExtensions
    {
        public static Rect ToRect(this Rectangle rectangle)
        {
            return new Rect(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        }
    }
}
