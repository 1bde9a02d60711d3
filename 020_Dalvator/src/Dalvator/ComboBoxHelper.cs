/*
 * Registers an attached string property named PlaceholderText with a null default and no change
 * callback, so setting it only stores a value for bindings or templates to read.
 */
using System.Windows;

namespace Dalvator
{
	public static class ComboBoxHelper
	{
		public static readonly DependencyProperty PlaceholderTextProperty =
			DependencyProperty.RegisterAttached("PlaceholderText", typeof(string), typeof(ComboBoxHelper), new PropertyMetadata(null));

		public static string GetPlaceholderText(DependencyObject obj)
		{
			return (string)obj.GetValue(PlaceholderTextProperty);
		}

		public static void SetPlaceholderText(DependencyObject obj, string value)
		{
			obj.SetValue(PlaceholderTextProperty, value);
		}
	}
}
