/*
 * Attached properties that tune popups from XAML. ExcludeFromCapture hides a popup's window from
 * screen capture, SlideHorizontally swaps the open animation for a sideways slide, and
 * CloseOnClick makes a button close the popup that hosts it. The first two go through
 * UpdateTarget, which accepts a Popup, a ToolTip (through its parent popup) or a ComboBox (through
 * its PART_Popup part, once the control is loaded). SyncPopup then re-subscribes the Opened
 * handlers, and the actual work happens each time the popup opens.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Windows.Interop;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.UI.WindowsAndMessaging;

namespace Dalvator
{
    public class PopupHelper : DependencyObject
    {
        private static readonly Duration slideDuration = new TimeSpan(0, 0, 0, 0, 150);

        /// <summary>
        /// A private cache of the popup found in a ComboBox's template, so later property changes
        /// reuse it instead of searching again.
        /// </summary>
        private static readonly DependencyProperty ResolvedPopupProperty =
            DependencyProperty.RegisterAttached("ResolvedPopup", typeof(Popup), typeof(PopupHelper));

        public static readonly DependencyProperty ExcludeFromCaptureProperty =
            DependencyProperty.RegisterAttached("ExcludeFromCapture", typeof(bool), typeof(PopupHelper),
                                                new PropertyMetadata(false, ExcludeFromCaptureChanged));

        public static readonly DependencyProperty PlacementProperty =
            DependencyProperty.RegisterAttached("Placement", typeof(PlacementMode), typeof(PopupHelper),
                                                new PropertyMetadata(PlacementMode.Bottom));

        public static readonly DependencyProperty VerticalOffsetProperty =
            DependencyProperty.RegisterAttached("VerticalOffset", typeof(double), typeof(PopupHelper),
                                                new PropertyMetadata(0.0));

        public static readonly DependencyProperty SlideHorizontallyProperty =
            DependencyProperty.RegisterAttached("SlideHorizontally", typeof(bool), typeof(PopupHelper),
                                                new PropertyMetadata(false, SlideHorizontallyChanged));

        public static readonly DependencyProperty CloseOnClickProperty =
            DependencyProperty.RegisterAttached("CloseOnClick", typeof(bool), typeof(PopupHelper),
                                                new PropertyMetadata(false, CloseOnClickChanged));

        public static bool GetExcludeFromCapture(DependencyObject obj)
        {
            return (bool)obj.GetValue(ExcludeFromCaptureProperty);
        }

        public static void SetExcludeFromCapture(DependencyObject obj, bool value)
        {
            obj.SetValue(ExcludeFromCaptureProperty, value);
        }

        public static PlacementMode GetPlacement(DependencyObject obj)
        {
            return (PlacementMode)obj.GetValue(PlacementProperty);
        }

        public static void SetPlacement(DependencyObject obj, PlacementMode value)
        {
            obj.SetValue(PlacementProperty, value);
        }

        public static double GetVerticalOffset(DependencyObject obj)
        {
            return (double)obj.GetValue(VerticalOffsetProperty);
        }

        public static void SetVerticalOffset(DependencyObject obj, double value)
        {
            obj.SetValue(VerticalOffsetProperty, value);
        }

        public static bool GetSlideHorizontally(DependencyObject obj)
        {
            return (bool)obj.GetValue(SlideHorizontallyProperty);
        }

        public static void SetSlideHorizontally(DependencyObject obj, bool value)
        {
            obj.SetValue(SlideHorizontallyProperty, value);
        }

        public static bool GetCloseOnClick(DependencyObject obj)
        {
            return (bool)obj.GetValue(CloseOnClickProperty);
        }

        public static void SetCloseOnClick(DependencyObject obj, bool value)
        {
            obj.SetValue(CloseOnClickProperty, value);
        }

        private static void ExcludeFromCaptureChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UpdateTarget(d);
        }

        private static void SlideHorizontallyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UpdateTarget(d);
        }

        private static void CloseOnClickChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only ButtonBase targets take part; on any other element the property is ignored.
            if (d is not ButtonBase button)
            {
                return;
            }

            // The callback runs only when the value actually changes, so each true adds the
            // handler once and each false removes it.
            if ((bool)e.NewValue)
            {
                button.Click += ButtonClick;
            }
            else
            {
                button.Click -= ButtonClick;
            }
        }

        /// <summary>
        /// A ComboBox takes its own path because its popup lives in its template. Other targets are
        /// resolved directly, and unknown types are ignored.
        /// </summary>
        private static void UpdateTarget(DependencyObject d)
        {
            if (d is ComboBox comboBox)
            {
                UpdateComboBox(comboBox);
                return;
            }

            var popup = ResolvePopup(d);
            if (popup == null)
            {
                return;
            }

            SyncPopup(popup, d);
        }

        private static Popup ResolvePopup(DependencyObject d)
        {
            if (d is Popup popup)
            {
                return popup;
            }

            if (d is ToolTip toolTip)
            {
                // Uses the ToolTip's logical parent as the Popup that hosts it; any other parent
                // gives null and the update is skipped.
                return LogicalTreeHelper.GetParent(toolTip) as Popup;
            }

            return null;
        }

        private static void UpdateComboBox(ComboBox comboBox)
        {
            // Removing the handler first keeps only one pending Loaded handler, even if both
            // properties change before the control loads.
            comboBox.Loaded -= ComboBoxLoaded;

            // Template parts exist only after the template is applied, so a combo box that is not
            // yet loaded waits for Loaded.
            if (comboBox.IsLoaded)
            {
                SyncComboBoxPopup(comboBox);
            }
            else
            {
                comboBox.Loaded += ComboBoxLoaded;
            }
        }

        private static void ComboBoxLoaded(object sender, RoutedEventArgs e)
        {
            var comboBox = (ComboBox)sender;
            // The handler removes itself, so it runs once for each UpdateComboBox call.
            comboBox.Loaded -= ComboBoxLoaded;
            SyncComboBoxPopup(comboBox);
        }

        private static void SyncComboBoxPopup(ComboBox comboBox)
        {
            if (comboBox.GetValue(ResolvedPopupProperty) is not Popup popup)
            {
                popup = WpfHelpers.FindChild<Popup>(comboBox, "PART_Popup");
            }

            if (popup == null)
            {
                return;
            }

            comboBox.SetValue(ResolvedPopupProperty, popup);
            SyncPopup(popup, comboBox);
        }

        private static void SyncPopup(Popup popup, DependencyObject target)
        {
            // Both handlers are removed before they are re-added according to the current flags,
            // so repeated syncs never subscribe twice, and turning a flag off drops its handler.
            popup.Opened -= PopupOpened;
            popup.Opened -= SlidingPopupOpened;

            if (GetExcludeFromCapture(target))
            {
                popup.Opened += PopupOpened;
            }

            if (GetSlideHorizontally(target))
            {
                // Turns off the popup's built-in animation so it does not run together with the
                // slide.
                popup.PopupAnimation = PopupAnimation.None;
                popup.Opened += SlidingPopupOpened;
            }
        }

        private static void ButtonClick(object sender, RoutedEventArgs e)
        {
            // The button's presentation source is checked for a root visual whose logical parent
            // is a Popup; when the button is not inside a popup, the click changes nothing.
            var source = PresentationSource.FromVisual((System.Windows.Media.Visual)sender);
            if (source?.RootVisual is System.Windows.FrameworkElement root &&
                root.Parent is Popup popup)
            {
                popup.IsOpen = false;
            }
        }

        private static void PopupOpened(object sender, EventArgs e)
        {
            if (sender is not Popup popup || popup.Child == null || WindowCaptureExclusion.IsDisabled)
            {
                return;
            }

            // The window handle is taken at each open, from the HwndSource hosting the child.
            // Nothing happens when WindowCaptureExclusion.IsDisabled is set or when no HwndSource
            // is found.
            if (System.Windows.PresentationSource.FromVisual(popup.Child) is not HwndSource source)
            {
                return;
            }

            var hwnd = new HWND(source.Handle);
            // WDA_EXCLUDEFROMCAPTURE asks Windows to leave this window out of screen captures.
            PInvoke.SetWindowDisplayAffinity(hwnd, WINDOW_DISPLAY_AFFINITY.WDA_EXCLUDEFROMCAPTURE);
        }

        private static void SlidingPopupOpened(object sender, EventArgs e)
        {
            var popup = (Popup)sender;

            // Honors the system setting for combo box animations; when that setting is off, the
            // popup simply appears.
            if (!SystemParameters.ComboBoxAnimation || popup.Child is not System.Windows.FrameworkElement child)
            {
                return;
            }

            // If the child's left edge lies left of the Popup element, the child starts offset by
            // +ActualWidth, otherwise by -ActualWidth, and then slides to 0. E.g. a child 200 wide
            // placed left of the Popup starts 200 to the right of its final spot and slides left.
            var from = child.PointToScreen(new System.Windows.Point(0, 0)).X < popup.PointToScreen(new System.Windows.Point(0, 0)).X
                ? child.ActualWidth
                : -child.ActualWidth;

            var transform = new TranslateTransform();
            // A fresh transform on each open replaces any earlier RenderTransform on the child and
            // restarts the slide from the offset.
            child.RenderTransform = transform;
            transform.BeginAnimation(TranslateTransform.XProperty, new DoubleAnimation(from, 0, slideDuration));
        }
    }
}
