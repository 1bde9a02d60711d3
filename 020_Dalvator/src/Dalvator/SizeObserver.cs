using System.Windows;

namespace Dalvator;

/// <summary>
/// Hands an element's actual size to a view model, which ActualWidth/ActualHeight can't do
/// through a binding: set Observe to True and bind ObservedWidth/ObservedHeight with
/// Mode=OneWayToSource.
/// </summary>
public static class SizeObserver
{
    public static readonly DependencyProperty ObserveProperty = DependencyProperty.RegisterAttached(
        "Observe", typeof(bool), typeof(SizeObserver), new PropertyMetadata(false, OnObserveChanged));

    public static readonly DependencyProperty ObservedWidthProperty = DependencyProperty.RegisterAttached(
        "ObservedWidth", typeof(double), typeof(SizeObserver));

    public static readonly DependencyProperty ObservedHeightProperty = DependencyProperty.RegisterAttached(
        "ObservedHeight", typeof(double), typeof(SizeObserver));

    public static bool GetObserve(FrameworkElement element) => (bool)element.GetValue(ObserveProperty);

    public static void SetObserve(FrameworkElement element, bool value) => element.SetValue(ObserveProperty, value);

    public static double GetObservedWidth(FrameworkElement element) => (double)element.GetValue(ObservedWidthProperty);

    public static void SetObservedWidth(FrameworkElement element, double value) => element.SetValue(ObservedWidthProperty, value);

    public static double GetObservedHeight(FrameworkElement element) => (double)element.GetValue(ObservedHeightProperty);

    public static void SetObservedHeight(FrameworkElement element, double value) => element.SetValue(ObservedHeightProperty, value);

    private static void OnObserveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var element = (FrameworkElement)d;

        if ((bool)e.NewValue)
        {
            element.SizeChanged += Element_SizeChanged;
            Update(element);
        }
        else
        {
            element.SizeChanged -= Element_SizeChanged;
        }
    }

    private static void Element_SizeChanged(object sender, SizeChangedEventArgs e) => Update((FrameworkElement)sender);

    /// <summary>
    /// SetCurrentValue keeps the OneWayToSource bindings in place while pushing the size through
    /// them.
    /// </summary>
    private static void Update(FrameworkElement element)
    {
        element.SetCurrentValue(ObservedWidthProperty, element.ActualWidth);
        element.SetCurrentValue(ObservedHeightProperty, element.ActualHeight);
    }
}
