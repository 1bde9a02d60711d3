/*
 * Binds a bool to a single flag of a flags enum. Convert reports whether every bit of Flag is set,
 * and ConvertBack sets or clears those bits in the last value it saw. Because that value is
 * stored, each binding needs its own instance, and the markup-extension form provides one because
 * ProvideValue returns this.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Dalvator;

/// <summary>
/// Хелпер для управления перечислениями со свойством FlagAttribute
/// </summary>
public sealed class EnumFlagToBooleanConverter : MarkupExtension, IValueConverter
{
    private object lastEnumValue;

    public object Flag { get; set; }

    public override object ProvideValue(IServiceProvider serviceProvider) => this;

    public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        lastEnumValue = value;

        if (value == null || Flag == null) return false;

        Type enumType = value.GetType();

        ulong enumValue = ToUInt64(value, enumType);
        ulong flag = ToUInt64(Flag, enumType);

        // A Flag of 0 always yields true.
        return (enumValue & flag) == flag;
    }


    public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not bool isChecked) return Binding.DoNothing;
        if (Flag == null || lastEnumValue == null) return Binding.DoNothing;

        Type enumType = targetType;

        ulong currentValue = ToUInt64(lastEnumValue, enumType);
        ulong flag = ToUInt64(Flag, enumType);

        ulong result = isChecked ? (currentValue | flag) : (currentValue & ~flag);

        object enumValue = Enum.ToObject(enumType, result);
        lastEnumValue = enumValue;

        return enumValue;
    }

    /// <summary>
    /// Accepts a string parsed as names of enumType, an enum of another type re-read by its numeric
    /// value, or the enum itself, and returns its bits as a ulong; null gives 0.
    /// </summary>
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
