/*
 * Shows its single child at a variable fraction of its natural length along one axis, driven by a
 * private Progress value from 0 to 1. Changing IsExpanded raises Expanding or Collapsing first. It
 * then either jumps Progress to its end value or animates it over 200 ms, and raises Expanded or
 * Collapsed when finished. Measure reports only the Progress share of the child's size, while
 * arrange keeps the child at full size and clipping hides the excess. Progress also sets the
 * decorator's opacity. A counter ensures that only the latest state change finishes with child
 * visibility updates and completion events.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Dalvator
{
    /// <summary>
    /// Smoothly collapsible UI element.
    /// </summary>
    public class CollapsibleDecorator : Decorator
    {
        /// <summary>
        /// Shared by the expand and the collapse animation.
        /// </summary>
        private static readonly Duration AnimationDuration = new Duration(TimeSpan.FromMilliseconds(200));

        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register(
            nameof(IsExpanded),
            typeof(bool),
            typeof(CollapsibleDecorator),
            new PropertyMetadata(false, OnIsExpandedChanged));

        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
            nameof(Orientation),
            typeof(Orientation),
            typeof(CollapsibleDecorator),
            new FrameworkPropertyMetadata(Orientation.Vertical, FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Inherits down the element tree, so setting it false on an ancestor makes every decorator
        /// below it jump straight to its end state.
        /// </summary>
        public static readonly DependencyProperty AnimationEnabledProperty = DependencyProperty.RegisterAttached(
            "AnimationEnabled",
            typeof(bool),
            typeof(CollapsibleDecorator),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// AffectsMeasure makes each animation tick re-measure, so the reported size follows
        /// Progress frame by frame.
        /// </summary>
        private static readonly DependencyProperty ProgressProperty = DependencyProperty.Register(
            nameof(Progress),
            typeof(double),
            typeof(CollapsibleDecorator),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure, OnProgressChanged));

        public static readonly RoutedEvent ExpandingEvent = EventManager.RegisterRoutedEvent(
            nameof(Expanding),
            RoutingStrategy.Bubble,
            typeof(RoutedEventHandler),
            typeof(CollapsibleDecorator));

        public static readonly RoutedEvent ExpandedEvent = EventManager.RegisterRoutedEvent(
            nameof(Expanded),
            RoutingStrategy.Bubble,
            typeof(RoutedEventHandler),
            typeof(CollapsibleDecorator));

        public static readonly RoutedEvent CollapsingEvent = EventManager.RegisterRoutedEvent(
            nameof(Collapsing),
            RoutingStrategy.Bubble,
            typeof(RoutedEventHandler),
            typeof(CollapsibleDecorator));

        public static readonly RoutedEvent CollapsedEvent = EventManager.RegisterRoutedEvent(
            nameof(Collapsed),
            RoutingStrategy.Bubble,
            typeof(RoutedEventHandler),
            typeof(CollapsibleDecorator));

        /// <summary>
        /// Incremented on every IsExpanded change. Each animation remembers the value it started
        /// with, and its Completed handler does nothing if a newer change has happened since. For
        /// example, a collapse that starts at count 1 and is overtaken by an expand at count 2
        /// neither hides the child nor raises Collapsed.
        /// </summary>
        private int stateChangeCount;

        /// <summary>
        /// Expanded/collapsed state.
        /// </summary>
        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        /// <summary>
        /// Expanding orientation.
        /// </summary>
        public Orientation Orientation
        {
            get => (Orientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        /// <summary>
        /// Expanding animation state (0.0 - 1.0).
        /// </summary>
        private double Progress
        {
            get => (double)GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }

        /// <summary>
        /// Enables/disables animations.
        /// </summary>
        public static bool GetAnimationEnabled(DependencyObject element)
        {
            return (bool)element.GetValue(AnimationEnabledProperty);
        }

        /// <summary>
        /// Enables/disables animations.
        /// </summary>
        public static void SetAnimationEnabled(DependencyObject element, bool value)
        {
            element.SetValue(AnimationEnabledProperty, value);
        }

        /// <summary>
        /// Occurs immediately prior to the start of the expanding animation.
        /// </summary>
        public event RoutedEventHandler Expanding
        {
            add
            {
                this.AddHandler(ExpandingEvent, value);
            }

            remove
            {
                RemoveHandler(ExpandingEvent, value);
            }
        }

        /// <summary>
        /// Occurs when the expanding animation has completed.
        /// </summary>
        public event RoutedEventHandler Expanded
        {
            add
            {
                this.AddHandler(ExpandedEvent, value);
            }

            remove
            {
                RemoveHandler(ExpandedEvent, value);
            }
        }

        /// <summary>
        /// Occurs immediately prior to the start of the collapsing animation.
        /// </summary>
        public event RoutedEventHandler Collapsing
        {
            add
            {
                this.AddHandler(CollapsingEvent, value);
            }

            remove
            {
                RemoveHandler(CollapsingEvent, value);
            }
        }

        /// <summary>
        /// Occurs when the collapsing animation has completed.
        /// </summary>
        public event RoutedEventHandler Collapsed
        {
            add
            {
                this.AddHandler(CollapsedEvent, value);
            }

            remove
            {
                RemoveHandler(CollapsedEvent, value);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CollapsibleDecorator"/>.
        /// </summary>
        public CollapsibleDecorator()
        {
            // Needed because ArrangeOverride gives the child its full desired size while
            // MeasureOverride reports only a fraction of it. Without clipping, the part that is
            // not yet revealed would draw outside the decorator.
            this.ClipToBounds = true;
        }

        /// <inheritdoc/>
        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
            // A newly attached child gets the visibility that matches the current IsExpanded
            // state.
            this.UpdateChildVisibility();
        }

        /// <inheritdoc/>
        protected override Size MeasureOverride(Size constraint)
        {
            var child = this.Child;
            if (child == null)
            {
                // The default Size is 0 by 0, so an empty decorator takes no space.
                return default;
            }

            var isVertical = this.Orientation == Orientation.Vertical;
            // Infinite length along the expanding axis lets the child report its full natural
            // length, which Progress then scales. Hidden (not Collapsed) children still measure
            // normally, so this works even while collapsed.
            child.Measure(isVertical
                ? new Size(constraint.Width, double.PositiveInfinity)
                : new Size(double.PositiveInfinity, constraint.Height));

            var childDesiredSize = child.DesiredSize;

            // Example, vertical: the child wants 300 in height and Progress is 0.4, so the
            // decorator asks for 120. At Progress 0 it asks for 0 and at 1 for the full 300.
            return isVertical
                ? new Size(childDesiredSize.Width, childDesiredSize.Height * this.Progress)
                : new Size(childDesiredSize.Width * this.Progress, childDesiredSize.Height);
        }

        /// <inheritdoc/>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            var child = this.Child;
            if (child == null)
            {
                return arrangeSize;
            }

            var childDesiredSize = child.DesiredSize;

            if (this.Orientation == Orientation.Vertical)
            {
                // A bottom-aligned child is placed so its bottom edge meets the decorator's bottom
                // edge. With a decorator height of 120 and a child height of 300, y is -180 and
                // the top is clipped, so the child is revealed from the bottom up. Any other
                // alignment is pinned at the top and revealed top down.
                var isBottomAnchored = child is FrameworkElement
                {
                    VerticalAlignment: VerticalAlignment.Bottom
                };

                child.Arrange(new Rect(
                    0,
                    isBottomAnchored
                        ? arrangeSize.Height - childDesiredSize.Height
                        : 0,
                    arrangeSize.Width,
                    childDesiredSize.Height));
            }
            else
            {
                // Same rule horizontally: a right-aligned child is revealed from its right edge,
                // and others from the left.
                var isRightAnchored = child is FrameworkElement
                {
                    HorizontalAlignment: HorizontalAlignment.Right
                };

                child.Arrange(new Rect(
                    isRightAnchored
                        ? arrangeSize.Width - childDesiredSize.Width
                        : 0,
                    0,
                    childDesiredSize.Width,
                    arrangeSize.Height));
            }

            return arrangeSize;
        }

        private static void OnIsExpandedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var decorator = (CollapsibleDecorator)d;
            var expanded = (bool)e.NewValue;
            // Captured before any event handler runs, so a handler that flips IsExpanded again
            // makes this call's animation stale.
            var stateChange = ++decorator.stateChangeCount;

            decorator.RaiseEvent(new RoutedEventArgs(
                expanded ? ExpandingEvent : CollapsingEvent,
                decorator));

            // Before the element is loaded, or with animations disabled, the whole transition
            // happens synchronously. Both events are raised back to back.
            if (!decorator.IsLoaded || !GetAnimationEnabled(decorator))
            {
                // Clears any running animation on Progress. Without this, the animated value would
                // keep overriding the local value set on the next line.
                decorator.BeginAnimation(ProgressProperty, null);
                decorator.Progress = expanded ? 1 : 0;
                decorator.UpdateChildVisibility();
                decorator.RaiseEvent(new RoutedEventArgs(
                    expanded ? ExpandedEvent : CollapsedEvent,
                    decorator));
                return;
            }

            // EaseOut when expanding starts fast and settles at full size. EaseIn when collapsing
            // starts slowly and speeds up toward zero.
            var animation = new DoubleAnimation(expanded ? 1 : 0, AnimationDuration)
            {
                EasingFunction = new CubicEase
                {
                    EasingMode = expanded ? EasingMode.EaseOut : EasingMode.EaseIn,
                },
            };

            // Expanding shows the child before the animation so it is seen growing. Collapsing
            // keeps it visible until the animation has finished.
            if (expanded)
            {
                decorator.UpdateChildVisibility();
            }

            animation.Completed += (_, _) =>
            {
                if (decorator.stateChangeCount != stateChange)
                {
                    return;
                }

                // Hides the child only once the collapse has fully played out.
                if (!expanded)
                {
                    decorator.UpdateChildVisibility();
                }

                decorator.RaiseEvent(new RoutedEventArgs(
                    expanded ? ExpandedEvent : CollapsedEvent,
                    decorator));
            };

            decorator.BeginAnimation(ProgressProperty, animation);
        }

        private void UpdateChildVisibility()
        {
            // Hidden rather than Collapsed keeps the child taking part in layout, so its
            // DesiredSize stays available to scale when expanding again. SetCurrentValue changes
            // the value without replacing a binding or local value on the child.
            this.Child?.SetCurrentValue(
                UIElement.VisibilityProperty,
                this.IsExpanded
                    ? Visibility.Visible
                    : Visibility.Hidden);
        }

        private static void OnProgressChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Opacity of the decorator itself tracks Progress, so the child fades as it shrinks;
            // for example, Progress 0.5 gives half opacity.
            d.SetCurrentValue(UIElement.OpacityProperty, (double)e.NewValue);
        }
    }
}
