using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

using Microsoft.Xaml.Behaviors;

namespace VelreTix;

/// <summary>
/// Behavior that automatically saves settings when user input changes occur.
/// </summary>
/// <remarks>
/// This behavior can be attached to any <see cref="FrameworkElement"/>, typically the root of a settings window or view.
/// It automatically detects various types of user input changes and triggers settings saving:
/// <list type="bullet">
/// <item><description>Text box focus loss</description></item>
/// <item><description>Enter key press in text boxes</description></item>
/// <item><description>Checkbox and toggle button state changes</description></item>
/// <item><description>Combo box selection changes</description></item>
/// <item><description>Slider drag completion</description></item>
/// <item><description>Custom <see cref="AutoSaveRequestEvent"/> events</description></item>
/// </list>
/// The behavior expects the attached element's DataContext to be a <see cref="SettingsWindowVM"/> instance
/// and will call its <see cref="SettingsWindowVM.SaveSettings"/> method when saving is triggered.
/// Settings are saved asynchronously on the UI thread using a background dispatcher priority.
/// </remarks>
public sealed class AutoSaveOnInputBehavior : Behavior<FrameworkElement>
{
    /// <summary>
    /// Routed event that controls triggering of auto-save from user controls.
    /// </summary>
    /// <remarks>
    /// Custom controls can raise this event to request settings auto-save,
    /// for example when HotkeyBox internally changes values.
    /// </remarks>
    public static readonly RoutedEvent AutoSaveRequestEvent = EventManager.RegisterRoutedEvent(
        "AutoSaveRequest",
        RoutingStrategy.Bubble,
        typeof(RoutedEventHandler),
        typeof(AutoSaveOnInputBehavior));

    /// <summary>
    /// This method is called after the behavior is attached to an <see cref="AssociatedObject"/>.
    /// </summary>
    /// <remarks>
    /// Override this method to hook up functionality normally found in the constructor and loaded event.
    /// </remarks>
    protected override void OnAttached()
    {
        // Handlers are registered with handledEventsToo set to true, so controls that mark these
        // events as handled (for example HotkeyBox, which swallows its key input) still trigger a
        // save.
        base.OnAttached();

        var target = AssociatedObject;
        if (target == null)
            return;

        target.AddHandler(UIElement.LostKeyboardFocusEvent, new KeyboardFocusChangedEventHandler(OnLostKeyboardFocus), true);
        target.AddHandler(UIElement.PreviewKeyDownEvent, new KeyEventHandler(OnPreviewKeyDown), true);
        target.AddHandler(ToggleButton.CheckedEvent, new RoutedEventHandler(OnImmediate), true);
        target.AddHandler(ToggleButton.UncheckedEvent, new RoutedEventHandler(OnImmediate), true);
        target.AddHandler(Selector.SelectionChangedEvent, new SelectionChangedEventHandler(OnSelectionChanged), true);
        target.AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler(OnDragCompleted), true);
        target.AddHandler(AutoSaveRequestEvent, new RoutedEventHandler(OnAutoSaveRequested), true);
    }

    /// <summary>
    /// This method is called when the behavior is being detached from its <see cref="AssociatedObject"/>.
    /// </summary>
    protected override void OnDetaching()
    {
        var target = AssociatedObject;
        if (target != null)
        {
            target.RemoveHandler(UIElement.LostKeyboardFocusEvent, new KeyboardFocusChangedEventHandler(OnLostKeyboardFocus));
            target.RemoveHandler(UIElement.PreviewKeyDownEvent, new KeyEventHandler(OnPreviewKeyDown));
            target.RemoveHandler(ToggleButton.CheckedEvent, new RoutedEventHandler(OnImmediate));
            target.RemoveHandler(ToggleButton.UncheckedEvent, new RoutedEventHandler(OnImmediate));
            target.RemoveHandler(Selector.SelectionChangedEvent, new SelectionChangedEventHandler(OnSelectionChanged));
            target.RemoveHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler(OnDragCompleted));
            target.RemoveHandler(AutoSaveRequestEvent, new RoutedEventHandler(OnAutoSaveRequested));
        }

        base.OnDetaching();
    }

    /// <summary>
    /// Handles the lost keyboard focus event.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">The event arguments.</param>
    private void OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        // Only text inputs save on focus loss; their bindings commit on LostFocus by default, and
        // every other control type is covered by its own event.
        if (e.OriginalSource is TextBoxBase || e.OriginalSource is PasswordBox)
            SaveAfterBindings();
    }

    /// <summary>
    /// Handles the preview key down event.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">The event arguments.</param>
    private void OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Return)
            return;

        if (e.OriginalSource is TextBox textBox)
        {
            // Pushes the text into the view model before saving, because a TextBox binding
            // normally commits only on focus loss.
            textBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            SaveAfterBindings();
        }
    }

    /// <summary>
    /// Handles immediate events like Checked/Unchecked.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">The event arguments.</param>
    private void OnImmediate(object sender, RoutedEventArgs e) => SaveAfterBindings();

    /// <summary>
    /// Handles selection changed events.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">The event arguments.</param>
    private void OnSelectionChanged(object sender, SelectionChangedEventArgs e) => SaveAfterBindings();

    /// <summary>
    /// Handles drag completed events for sliders.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">The event arguments.</param>
    private void OnDragCompleted(object sender, DragCompletedEventArgs e) => SaveAfterBindings();

    /// <summary>
    /// Handles the auto-save request event.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">The event arguments.</param>
    private void OnAutoSaveRequested(object sender, RoutedEventArgs e) => SaveAfterBindings();

    /// <summary>
    /// Saves the settings once pending binding updates have been processed.
    /// </summary>
    private void SaveAfterBindings()
    {
        // Runs at Background priority, after pending binding transfers at higher dispatcher
        // priorities have completed, so SaveSettings sees the new values. If the DataContext is
        // not a SettingsWindowVM, nothing is saved.
        AssociatedObject?.Dispatcher.BeginInvoke(new Action(() =>
        {
            (AssociatedObject?.DataContext as SettingsWindowVM)?.SaveSettings();
        }), DispatcherPriority.Background);
    }
}
