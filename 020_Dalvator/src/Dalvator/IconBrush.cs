/*
 * Attached Brush named Value that is inherited down the element tree and defaults to the system
 * control-text brush, so descendants without their own value use that brush.
 */
using System.Windows;
using System.Windows.Media;

namespace Dalvator
{
	public static class IconBrush
	{
		public static readonly DependencyProperty ValueProperty = DependencyProperty.RegisterAttached(
			"Value", typeof(Brush), typeof(IconBrush), new FrameworkPropertyMetadata(SystemColors.ControlTextBrush, FrameworkPropertyMetadataOptions.Inherits));

		public static void SetValue(DependencyObject obj, Brush value) => obj.SetValue(ValueProperty, value);
		public static Brush GetValue(DependencyObject obj) => (Brush)obj.GetValue(ValueProperty);
	}
}
