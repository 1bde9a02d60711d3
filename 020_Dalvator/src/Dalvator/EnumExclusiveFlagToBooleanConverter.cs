/*
 * Binds a bool, such as a radio button's IsChecked, to one choice inside a bit field of a flags
 * enum. Mask selects the field's bits and Flag names the choice within it. Convert stores the
 * source value so that ConvertBack can rewrite only the masked bits and keep all the others.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Dalvator;

public class EnumExclusiveFlagToBooleanConverter : MarkupExtension, IValueConverter
{
    private object lastEnumValue;

    public object Mask { get; set; }
    public object Flag { get; set; }

    public override object ProvideValue(IServiceProvider serviceProvider) => this;

    public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        lastEnumValue = value;

        if (value == null || Mask == null || Flag == null) return false;

        var enumType = value.GetType();

        var enumValue = ToUInt64(value, enumType);
        var mask = ToUInt64(Mask, enumType);
        var flag = ToUInt64(Flag, enumType);

        // E.g. value 0b0110, Mask 0b0011 and Flag 0b0010: 0b0110 & 0b0011 = 0b0010, which equals
        // Flag, so the result is true.
        return (enumValue & mask) == flag;
    }

    public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Unchecking writes nothing back, so the source changes only when another choice in the
        // group is checked.
        if (value is not bool isChecked || !isChecked || lastEnumValue == null || Mask == null || Flag == null)
            return Binding.DoNothing;

        var enumType = targetType;

        var currentValue = ToUInt64(lastEnumValue, enumType);
        var mask = ToUInt64(Mask, enumType);
        var flag = ToUInt64(Flag, enumType);

        // E.g. current 0b0110, Mask 0b0011 and Flag 0b0001: 0b0100 | 0b0001 = 0b0101.
        var result = (currentValue & ~mask) | flag;

        var enumValue = Enum.ToObject(enumType, result);
        lastEnumValue = enumValue;

        return enumValue;
    }

    private static ulong ToUInt64(object enumLike, Type enumType)
    {
        if (enumLike == null) return 0;

        if (enumLike is string s)
            enumLike = Enum.Parse(enumType, s);

        if (enumLike.GetType().IsEnum && enumLike.GetType() != enumType)
            enumLike = Enum.ToObject(enumType, System.Convert.ToUInt64(enumLike));

        return System.Convert.ToUInt64(enumLike);
    }
}
