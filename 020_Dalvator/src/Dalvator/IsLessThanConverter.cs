/*
 * Returns whether the bound value sorts before the parameter; works one way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Dalvator;

public class IsLessThanConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        IComparable left = value as IComparable;
        IComparable right = parameter as IComparable;
        if (left == null || right == null)
            throw new FormatException("To use this converter, the value and parameter must inherit from IComparable.");

        // CompareTo needs both operands to be of the same type, so an Int32 value compared with a
        // string parameter from XAML throws ArgumentException.
        return left.CompareTo(right) < 0;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
