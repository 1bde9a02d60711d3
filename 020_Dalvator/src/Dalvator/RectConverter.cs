/*
 * Multi-binding converter that builds a Rect at the origin from two bound doubles, width first,
 * then height; ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Dalvator
{
    public class RectConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Both values must be boxed doubles; boxed ints, a missing value or a negative size
            // throw here.
            return new Rect(location: new Point(0, 0), size: new Size((double)values[0], (double)values[1]));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
