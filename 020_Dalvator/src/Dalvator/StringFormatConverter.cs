/*
 * Multi-binding converter that treats the first bound value as a composite format string and the
 * remaining values as its arguments.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Dalvator
{
    public class StringFormatConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // With fewer than two values or a non-string first value, the result is an empty
            // string; e.g. {"{0} of {1}", 3, 7} gives "3 of 7".
            if (values.Length >= 2 && values[0] is string format)
            {
                return string.Format(format, values.Skip(count: 1).ToArray());
            }
            return string.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
