/*
 * Replaces a null source value with DependencyProperty.UnsetValue, so the binding falls back to
 * its FallbackValue or to the target's default; nothing is written back.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Dalvator;

public sealed class NullToUnsetValueConverter : IValueConverter
{
    public object Convert(object value, Type t, object p, CultureInfo c)
        => value ?? DependencyProperty.UnsetValue;

    public object ConvertBack(object v, Type t, object p, CultureInfo c)
        => Binding.DoNothing;
}
