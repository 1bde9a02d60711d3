/*
 * Maps a DrawingTool value to an application resource whose key holds the tool name and the
 * converter parameter; works one way only.
 */
using System.Windows;
using System.Windows.Data;
using System;
using System.Globalization;

namespace Dalvator;

public class DrawingToolImageConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        DrawingTool tool;
        if (value is DrawingTool currentTool)
        {
            tool = currentTool;
        }
        else
        {
            return DependencyProperty.UnsetValue;
        }

        // The key is the tool's enum name followed by the parameter text, and FindResource throws
        // when no resource has that key.
        return Application.Current.FindResource($"ScreenshotEditingDrawingWindow{tool}{parameter}Image");
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
