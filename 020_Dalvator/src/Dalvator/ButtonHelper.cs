/*
 * Declares an attached boolean IsSelected property that any element can carry, false unless set.
 * It comes with the usual static getter and setter pair that XAML calls to read and write it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dalvator
{
    public static class ButtonHelper
    {
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.RegisterAttached("IsSelected", typeof(bool), typeof(ButtonHelper), new PropertyMetadata(false));
        public static bool GetIsSelected(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsSelectedProperty);
        }
        public static void SetIsSelected(DependencyObject obj, bool value)
        {
            obj.SetValue(IsSelectedProperty, value);
        }
    }
}
