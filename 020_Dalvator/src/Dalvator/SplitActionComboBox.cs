/*
 * A ComboBox whose template adds an action button beside the drop-down. It keeps the button's
 * command, content, icon and tooltips as dependency properties for the template to bind, closes
 * the drop-down when the button is clicked, and holds the drop-down popup a small gap away from
 * the control. OnApplyTemplate looks up both template parts each time a template is applied,
 * rewires their handlers and drops those of the previous template.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Dalvator
{
    public class SplitActionComboBox : ComboBox
    {
        /// <summary>
        /// ButtonCommand through ArrowToolTip are only stored here; this class itself never reads
        /// them.
        /// </summary>
        public static readonly DependencyProperty ButtonCommandProperty =
            DependencyProperty.Register(nameof(ButtonCommand), typeof(ICommand), typeof(SplitActionComboBox), new PropertyMetadata(null));

        public static readonly DependencyProperty ButtonCommandParameterProperty =
            DependencyProperty.Register(nameof(ButtonCommandParameter), typeof(object), typeof(SplitActionComboBox), new PropertyMetadata(null));

        public static readonly DependencyProperty ButtonIconProperty =
            DependencyProperty.Register(nameof(ButtonIcon), typeof(ImageSource), typeof(SplitActionComboBox), new PropertyMetadata(null));

        public static readonly DependencyProperty ButtonContentProperty =
            DependencyProperty.Register(nameof(ButtonContent), typeof(object), typeof(SplitActionComboBox), new PropertyMetadata(null));

        public static readonly DependencyProperty ButtonContentTemplateProperty =
            DependencyProperty.Register(nameof(ButtonContentTemplate), typeof(DataTemplate), typeof(SplitActionComboBox), new PropertyMetadata(null));

        public static readonly DependencyProperty ButtonToolTipProperty =
            DependencyProperty.Register(nameof(ButtonToolTip), typeof(object), typeof(SplitActionComboBox), new PropertyMetadata(null));

        public static readonly DependencyProperty ArrowToolTipProperty =
            DependencyProperty.Register(nameof(ArrowToolTip), typeof(object), typeof(SplitActionComboBox), new PropertyMetadata(null));



        public ICommand ButtonCommand
        {
            get => (ICommand)GetValue(ButtonCommandProperty);
            set => SetValue(ButtonCommandProperty, value);
        }

        public object ButtonCommandParameter
        {
            get => GetValue(ButtonCommandParameterProperty);
            set => SetValue(ButtonCommandParameterProperty, value);
        }

        public ImageSource ButtonIcon
        {
            get => (ImageSource)GetValue(ButtonIconProperty);
            set => SetValue(ButtonIconProperty, value);
        }

        public object ButtonContent
        {
            get => GetValue(ButtonContentProperty);
            set => SetValue(ButtonContentProperty, value);
        }

        public DataTemplate ButtonContentTemplate
        {
            get => (DataTemplate)GetValue(ButtonContentTemplateProperty);
            set => SetValue(ButtonContentTemplateProperty, value);
        }

        public object ButtonToolTip
        {
            get => GetValue(ButtonToolTipProperty);
            set => SetValue(ButtonToolTipProperty, value);
        }

        public object ArrowToolTip
        {
            get => GetValue(ArrowToolTipProperty);
            set => SetValue(ArrowToolTipProperty, value);
        }

        static SplitActionComboBox()
        {
            // Uses the ComboBox default style key, so unless a style sets another template, the
            // stock ComboBox template applies; it has no PART_ActionButton, which leaves
            // actionButton null.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(SplitActionComboBox),
                new FrameworkPropertyMetadata(typeof(ComboBox)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            SetupActionButton();
            SetupDropDownPlacement();
        }

        private void SetupActionButton()
        {
            // Unhooks the previous template's button before fetching the new one, so a re-applied
            // template leaves no stale handler.
            if (actionButton != null)
            {
                actionButton.Click -= ActionButtonClickHandler;
            }

            // The part is optional: if it is missing or is not a ButtonBase, no click handling is
            // set up.
            actionButton = GetTemplateChild("PART_ActionButton") as ButtonBase;
            if (actionButton != null)
            {
                actionButton.Click += ActionButtonClickHandler;
            }
        }

        /// <summary>
        /// Only closes the drop-down; this handler does not run ButtonCommand.
        /// </summary>
        private void ActionButtonClickHandler(object sender, RoutedEventArgs e)
        {
            // Close popup when action button is clicked
            IsDropDownOpen = false;
        }

        private ButtonBase actionButton;

        private void SetupDropDownPlacement()
        {
            // Unsubscribe from previous size updates
            SizeChanged -= SizeChangedHandler;

            dropDownPopup = GetTemplateChild("PART_Popup") as Popup;
            // Without a popup part the size handler stays off, so the placement rectangle is never
            // set for this template.
            if (dropDownPopup == null)
            {
                return;
            }

            // Subscribe to size changes to update the popup placement rectangle
            SizeChanged += SizeChangedHandler;

            // Immediately set the placement rectangle (includes the gap)
            UpdateDropDownPlacementRectangle();
        }


        /// <summary>
        /// Extra space added above and below the control's bounds.
        /// </summary>
        private const double DropDownGap = 2; // Gap in pixels between button and dropdown
        private Popup dropDownPopup;

        /// <summary>
        /// The rectangle, in the popup's placement-target coordinates, is widened by DropDownGap at
        /// top and bottom. For a 120×30 control it is (0, -2, 120, 34), so a popup opened below
        /// starts 2 units under the bottom edge, and one flipped above ends 2 units over the top.
        /// </summary>
        private void UpdateDropDownPlacementRectangle()
        {
            if (dropDownPopup == null)
            {
                return;
            }

            // Create a placement rectangle that's slightly larger than the button
            // This adds a small gap between the button and the dropdown options
            dropDownPopup.PlacementRectangle = new Rect(0, -DropDownGap, ActualWidth, ActualHeight + (DropDownGap * 2));
        }

        /// <summary>
        /// Keeps the rectangle matching ActualWidth and ActualHeight whenever the control resizes.
        /// </summary>
        private void SizeChangedHandler(object sender, SizeChangedEventArgs e)
        {
            UpdateDropDownPlacementRectangle();
        }
    }
}
