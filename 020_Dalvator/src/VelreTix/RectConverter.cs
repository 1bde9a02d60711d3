using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace VelreTix
{
    public class RectConverter : IMultiValueConverter
    {
        /// <summary>
        /// Builds a rect at the origin with width values[0] and height values[1]. Both must be
        /// boxed doubles, or the cast throws.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return new Rect(0, 0, (double)values[0], (double)values[1]);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
