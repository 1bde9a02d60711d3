/*
 * Turns a Color into a new SolidColorBrush, with an optional alpha factor taken from the
 * parameter, and turns a SolidColorBrush back into its Color; any other input becomes transparent.
 */
using System.Windows.Data;
using System;
using System.Globalization;
using System.Windows.Media;

namespace Dalvator;

public class ColorToBrushConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is Color color)
        {
            // The factor is parsed with the invariant culture and replaces the color's own alpha,
            // so 0.5 gives (byte)127.5 = 127.
            if (parameter != null && double.TryParse(parameter.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out double alphaMultiplier))
            {
                color = Color.FromArgb((byte)(alphaMultiplier * 255.0), color.R, color.G, color.B);
            }
            return new SolidColorBrush(color);
        }
        return Brushes.Transparent;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
        if (value is SolidColorBrush brush)
        {
            return brush.Color;
        }
        return Colors.Transparent;
    }
}
