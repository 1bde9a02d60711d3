/*
 * Attached boolean that, when it turns true on a UIElement, queues a focus request on that
 * element's dispatcher at Input priority. Setting it to false never removes focus.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;

namespace Dalvator
{
	public static class FocusBinder
	{
		public static readonly DependencyProperty IsFocusedProperty =
			DependencyProperty.RegisterAttached("IsFocused", typeof(bool), typeof(FocusBinder),
				new PropertyMetadata(false, OnIsFocusedChanged));

		public static void SetIsFocused(DependencyObject obj, bool value)
		{
			obj.SetValue(IsFocusedProperty, value);
		}

		public static bool GetIsFocused(DependencyObject obj)
		{
			return (bool)obj.GetValue(IsFocusedProperty);
		}

		private static void OnIsFocusedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is not UIElement element)
				return;

			// The callback only fires on a change, so to focus the element again the value must go
			// back to false before being set to true.
			if ((bool)e.NewValue)
			{
				// Ensure the element gets focus
				element.Dispatcher.BeginInvoke(new Action(() =>
				{
					// Checked when the queued action runs, because focusability or focus may have
					// changed since it was queued.
					if (element.Focusable && !element.IsKeyboardFocusWithin)
						element.Focus();
				}), DispatcherPriority.Input);
			}
		}
	}
}
