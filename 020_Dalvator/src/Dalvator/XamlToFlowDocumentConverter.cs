using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Dalvator;

/// <summary>
/// Builds the FlowDocument that AppUpdateCheckWindowVM.FlowDocument holds as XAML text; no text
/// gives no document.
/// </summary>
public sealed class XamlToFlowDocumentConverter : IValueConverter
{
    public object? Convert(object value, Type targetType, object? parameter, CultureInfo culture) =>
        value is string xaml && xaml.Length > 0 ? XamlReader.Parse(xaml) : null;

    public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
