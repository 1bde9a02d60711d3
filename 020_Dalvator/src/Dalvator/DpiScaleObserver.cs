/*
 * Attached properties that, once Observe is set true on a FrameworkElement, keep its DpiScale
 * property equal to the horizontal DPI scale of the window showing it. Setting Observe true
 * creates a per-element State, stores it in a private attached property, and hooks Loaded,
 * Unloaded and presentation-source changes. While the element has an HwndSource, State also
 * listens to that source's DpiChanged event. Each of these paths ends in UpdateScale, which reads
 * the element's DPI and writes DpiScale. Setting Observe false unhooks everything and clears the
 * State.
 */
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace Dalvator;

public static class DpiScaleObserver
{
    public static readonly DependencyProperty ObserveProperty = DependencyProperty.RegisterAttached("Observe", typeof(bool), typeof(DpiScaleObserver), new FrameworkPropertyMetadata(OnObserveChanged));

    /// <summary>
    /// Defaults to 1.0. Bindings see this value before the first UpdateScale, and on elements that
    /// never observe.
    /// </summary>
    public static readonly DependencyProperty DpiScaleProperty = DependencyProperty.RegisterAttached("DpiScale", typeof(double), typeof(DpiScaleObserver), new FrameworkPropertyMetadata(1.0));

    public static bool GetObserve(FrameworkElement frameworkElement)
    {
        return (bool)frameworkElement.GetValue(ObserveProperty);
    }

    public static void SetObserve(FrameworkElement frameworkElement, bool observe)
    {
        frameworkElement.SetValue(ObserveProperty, observe);
    }

    public static double GetDpiScale(FrameworkElement frameworkElement)
    {
        return (double)frameworkElement.GetValue(DpiScaleProperty);
    }

    public static void SetDpiScale(FrameworkElement frameworkElement, double scale)
    {
        frameworkElement.SetValue(DpiScaleProperty, scale);
    }

    /// <summary>
    /// Only FrameworkElement targets are handled. On any other object, changing Observe does
    /// nothing.
    /// </summary>
    private static void OnObserveChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
    {
        if (dependencyObject is not FrameworkElement frameworkElement)
        {
            return;
        }

        if ((bool)e.NewValue)
        {
            Attach(frameworkElement);
        }
        else
        {
            Detach(frameworkElement);
        }
    }

    /// <summary>
    /// Holds the State of an observed element. Its presence marks the element as hooked, so Attach
    /// and Detach each act at most once.
    /// </summary>
    private static readonly DependencyProperty StateProperty = DependencyProperty.RegisterAttached("State", typeof(State), typeof(DpiScaleObserver));

    private static void Attach(FrameworkElement frameworkElement)
    {
        // An existing State means the handlers are already subscribed. Returning here avoids
        // subscribing them twice.
        State? state = (State?)frameworkElement.GetValue(StateProperty);
        if (state != null)
        {
            return;
        }

        state = new State(frameworkElement);
        frameworkElement.SetValue(StateProperty, state);

        frameworkElement.Loaded += state.OnLoaded;
        frameworkElement.Unloaded += state.OnUnloaded;
        PresentationSource.AddSourceChangedHandler(frameworkElement, state.OnSourceChanged);

        // The element may already sit in a shown window when Observe is set. The scale and source
        // are therefore picked up now instead of waiting for Loaded.
        state.UpdateScale();
        state.TryAttachToHwndSource();
    }

    private static void Detach(FrameworkElement frameworkElement)
    {
        State? state = (State?)frameworkElement.GetValue(StateProperty);
        if (state == null)
        {
            return;
        }

        // Unhooks in the reverse order of Attach and drops the DpiChanged subscription, so the
        // HwndSource no longer holds a handler of this State.
        PresentationSource.RemoveSourceChangedHandler(frameworkElement, state.OnSourceChanged);
        frameworkElement.Loaded -= state.OnLoaded;
        frameworkElement.Unloaded -= state.OnUnloaded;
        state.DetachFromHwndSource();

        frameworkElement.ClearValue(StateProperty);
    }

    private sealed class State
    {
        public State(FrameworkElement frameworkElement)
        {
            this.frameworkElement = frameworkElement;
        }

        public void OnLoaded(object sender, RoutedEventArgs e)
        {
            TryAttachToHwndSource();
            UpdateScale();
        }

        public void OnUnloaded(object sender, RoutedEventArgs e)
        {
            DetachFromHwndSource();
        }

        /// <summary>
        /// The element moved to another presentation source. The old DpiChanged subscription is
        /// dropped before subscribing to the new source and rereading the scale.
        /// </summary>
        public void OnSourceChanged(object sender, SourceChangedEventArgs e)
        {
            DetachFromHwndSource();
            TryAttachToHwndSource();
            UpdateScale();
        }

        public void TryAttachToHwndSource()
        {
            if (hwndSource != null)
            {
                return;
            }

            // This is null until the element is in a tree shown by an HwndSource. The method then
            // just returns, and a later Loaded or source change retries.
            hwndSource = PresentationSource.FromVisual(frameworkElement) as HwndSource;
            if (hwndSource == null)
            {
                return;
            }

            hwndSource.DpiChanged += OnDpiChanged;
        }

        public void DetachFromHwndSource()
        {
            if (hwndSource == null)
            {
                return;
            }

            hwndSource.DpiChanged -= OnDpiChanged;
            hwndSource = null;
        }

        private void OnDpiChanged(object sender, HwndDpiChangedEventArgs e)
        {
            UpdateScale();
        }

        public void UpdateScale()
        {
            DpiScale dpiScale = VisualTreeHelper.GetDpi(frameworkElement);
            var scale = dpiScale.DpiScaleX;

            // A non-positive reading is replaced by 1, so DpiScale stays a usable multiplier.
            if (scale <= 0d)
            {
                scale = 1d;
            }

            // SetCurrentValue changes the value without discarding a binding placed on DpiScale.
            frameworkElement.SetCurrentValue(DpiScaleProperty, scale);
        }

        private readonly FrameworkElement frameworkElement;
        private HwndSource? hwndSource;
    }
}
