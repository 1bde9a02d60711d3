/*
 * Visual-tree helpers. FindChild searches depth-first for the first descendant of type T,
 * optionally matching an element Name. FixComboBoxOutClick, used as a mouse-button handler, closes
 * a ComboBox drop-down when the pointer is outside both the ComboBox and its popup content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Dalvator
{
    public static class WpfHelpers
    {
        public static T FindChild<T>(this DependencyObject parent, string childName)
           where T : DependencyObject
        {
            if (parent == null)
            {
                // A null parent yields null rather than throwing.
                return null;
            }

            T foundChild = null;

            for (int i = 0, count = VisualTreeHelper.GetChildrenCount(parent); i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                // A child of another type is searched recursively, and the first match found in
                // its subtree ends the loop.
                if (!(child is T typedChild))
                {
                    foundChild = child.FindChild<T>(childName);
                    if (foundChild is null)
                    {
                        continue;
                    }
                    break;
                }
                else
                {
                    // A null or empty childName accepts any T. Otherwise a T without that Name is
                    // skipped, and its own descendants are not searched.
                    if (!string.IsNullOrEmpty(childName) && (!(child is FrameworkElement frameworkElement)
                        || frameworkElement.Name != childName))
                    {
                        continue;
                    }
                    foundChild = typedChild;
                    break;
                }
            }

            return foundChild;
        }

        public static void FixComboBoxOutClick(object sender, MouseButtonEventArgs e)
        {
            if (sender is ComboBox comboBox)
            {
                var comboBoxMousePosition = Mouse.GetPosition(comboBox);
                // Only a click outside the ComboBox's own bounds needs a check against the popup.
                if (comboBoxMousePosition.X < 0 || comboBoxMousePosition.Y < 0 || comboBoxMousePosition.X > comboBox.ActualWidth || comboBoxMousePosition.Y > comboBox.ActualHeight)
                {
                    // A null name matches the first Popup found in the ComboBox's visual tree.
                    var popup = comboBox.FindChild<Popup>(null);
                    var popupPanel = popup.Child;

                    var popupMousePosition = Mouse.GetPosition(popupPanel);
                    // The drop-down closes only if the pointer is also outside the popup's
                    // content.
                    if (popupMousePosition.X < 0 || popupMousePosition.Y < 0 || popupMousePosition.X > popupPanel.RenderSize.Width || popupMousePosition.Y > popupPanel.RenderSize.Height)
                    {
                        comboBox.IsDropDownOpen = false;
                    }
                }
            }
        }
    }
}
