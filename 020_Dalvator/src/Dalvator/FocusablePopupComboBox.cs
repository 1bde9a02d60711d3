/*
 * Combo box that, after its drop-down opens, moves keyboard focus to the first focusable element
 * inside the template's PART_Popup child.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Threading;

namespace Dalvator
{
	public class FocusablePopupComboBox : ComboBox
	{
		protected override void OnDropDownOpened(EventArgs e)
		{
			base.OnDropDownOpened(e);
			Dispatcher.BeginInvoke(new Action(() =>
			{
				// If the template has no Popup by that name, or the Popup has no UIElement child,
				// nothing happens.
				if (Template.FindName("PART_Popup", this) is Popup popup && popup.Child is UIElement child)
				{
					child.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.First));
				}
			}), DispatcherPriority.Input);
		}
	}
}
