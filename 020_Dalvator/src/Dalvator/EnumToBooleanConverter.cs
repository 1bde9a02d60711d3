/*
 * Binds a radio-style bool to one enum value, given as the parameter either as a name string or as
 * the enum value itself.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Dalvator;

public sealed class EnumToBooleanConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value == null || parameter == null) return false;

        Type enumType = value.GetType();

        // A string is parsed into the bound value's enum type, and Enum.Parse throws if no member
        // has that name.
        object enumValue = parameter is string s ? Enum.Parse(enumType, s) : parameter;

        return value.Equals(enumValue);
    }

    public object? ConvertBack(object value, Type? targetType, object? parameter, CultureInfo culture)
    {
        // Only a checked state writes back; an unchecked state returns DoNothing.
        if (value is bool isChecked && isChecked)
        {
            if (parameter == null) return Binding.DoNothing;

            // parameter может быть string или сразу enum
            if (parameter is string s)
                return Enum.Parse(targetType!, s);

            return parameter;
        }

        return Binding.DoNothing;
    }
}
