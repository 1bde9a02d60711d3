/*
 * Moves an attached ToggleButton into its Checked or Unchecked visual state, animating the change
 * only when it follows a left mouse press or a Space key press on the button. The preview input
 * handlers set a one-shot flag. The Checked/Unchecked handler applies the state using that flag
 * and then clears it, so changes with no user input just before them jump straight to the new
 * state. On Loaded the current state is applied without animation.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace VelreTix;

public sealed class ToggleButtonUseTransitionsOnUserInputBehavior : Behavior<ToggleButton>
{
    private bool useTransitions = false;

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

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        ApplyState(animate: false);
    }

    private void OnUserInputMouse(object sender, MouseButtonEventArgs e)
    {
        useTransitions = true;
    }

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
        // Cleared so that a later programmatic change does not reuse this input's flag.
        useTransitions = false;
    }

    private void ApplyState(bool animate)
    {
        string stateName = AssociatedObject.IsChecked == true ? "Checked" : "Unchecked";
        VisualStateManager.GoToState(AssociatedObject, stateName, animate);
    }
}
