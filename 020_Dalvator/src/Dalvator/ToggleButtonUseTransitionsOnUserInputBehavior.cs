/*
 * Lets a ToggleButton animate its Checked or Unchecked visual state only when the change came from
 * the user, through a left mouse press or the Space key. Changes made in code and the initial load
 * jump straight to the state. Preview input raises a flag just before the toggle, and the next
 * Checked or Unchecked consumes and clears it.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Effects;
using Microsoft.Xaml.Behaviors;

namespace Dalvator;

public sealed class ToggleButtonUseTransitionsOnUserInputBehavior : Behavior<ToggleButton>
{
    private bool useTransitions;

    protected override void OnAttached()
    {
        base.OnAttached();

        AssociatedObject.Loaded += OnLoaded;
        AssociatedObject.Checked += OnCheckedChanged;
        AssociatedObject.Unchecked += OnCheckedChanged;

        AssociatedObject.PreviewMouseLeftButtonDown += OnUserInputMouse;
        AssociatedObject.PreviewKeyDown += OnUserInputKey;
    }

    protected override void OnDetaching()
    {
        AssociatedObject.Loaded -= OnLoaded;
        AssociatedObject.Checked -= OnCheckedChanged;
        AssociatedObject.Unchecked -= OnCheckedChanged;

        AssociatedObject.PreviewMouseLeftButtonDown -= OnUserInputMouse;
        AssociatedObject.PreviewKeyDown -= OnUserInputKey;

        base.OnDetaching();
    }

    private void OnLoaded(object sender, RoutedEventArgs e) => ApplyState(false);

    private void OnUserInputMouse(object sender, MouseButtonEventArgs e) => useTransitions = true;
    private void OnUserInputKey(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Space)
        {
            useTransitions = true;
        }
    }

    private void OnCheckedChanged(object sender, RoutedEventArgs e)
    {
        ApplyState(useTransitions);
        // Clearing the flag right after use keeps a later change made in code from animating
        // because of earlier input.
        useTransitions = false;
    }

    private void ApplyState(bool animate)
    {
        // A null IsChecked, the three-state indeterminate value, is shown as Unchecked.
        var state = AssociatedObject.IsChecked == true
            ? "Checked"
            : "Unchecked";

        VisualStateManager.GoToState(
            AssociatedObject,
            state,
            animate);
    }
}
