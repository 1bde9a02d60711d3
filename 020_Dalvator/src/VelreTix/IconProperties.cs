/*
 * Attached Icon property that lets any DependencyObject carry an ImageSource, null by default. It
 * has no change callback, so setting it only stores the value.
 */
using System.Windows;
using System.Windows.Media;

namespace VelreTix;

public static class IconProperties
{
    public static readonly DependencyProperty IconProperty = DependencyProperty.RegisterAttached("Icon", typeof(ImageSource), typeof(IconProperties), new FrameworkPropertyMetadata(null));

    public static void SetIcon(DependencyObject element, ImageSource value)
    {
        element.SetValue(IconProperty, value);
    }

    public static ImageSource GetIcon(DependencyObject element)
    {
        return (ImageSource)element.GetValue(IconProperty);
    }
}
