/*
 * Attached nullable double named Width, null by default and marked Inherits, so a value set on a
 * container reaches every descendant that sets no value of its own.
 */
using System.Windows;

namespace Dalvator
{
	public static class IconBox
	{
		public static readonly DependencyProperty WidthProperty = DependencyProperty.RegisterAttached(
			"Width", typeof(double?), typeof(IconBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

		public static void SetWidth(DependencyObject obj, double? value) => obj.SetValue(WidthProperty, value);
		public static double? GetWidth(DependencyObject obj) => (double?)obj.GetValue(WidthProperty);
	}
}
