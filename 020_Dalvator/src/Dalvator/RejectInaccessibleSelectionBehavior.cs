/*
 * Keeps a ComboBox from settling on an item whose named boolean property is false. When such an
 * item is picked, the behavior puts back the last accepted selection, or clears it, and then runs
 * an optional command. The Loaded handler seeds the remembered selection from the initial item,
 * and each accepted SelectionChanged updates it. A reentrancy flag stops the restore from being
 * judged as a fresh selection.
 */
using Microsoft.Xaml.Behaviors;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dalvator;

public sealed class RejectInaccessibleSelectionBehavior : Behavior<ComboBox>
{
    /// <summary>
    /// Set while the behavior itself changes the selection, so the SelectionChanged raised by that
    /// change is skipped.
    /// </summary>
    private bool handling;
    /// <summary>
    /// Last item that passed IsAccessible, kept with the SelectedValue seen at that moment; a
    /// restore uses the value when SelectedValuePath is set, otherwise the item.
    /// </summary>
    private object previousGoodItem;
    private object previousGoodValue;

    public string IsAccessiblePropertyName
    {
        get => (string)GetValue(IsAccessiblePropertyNameProperty);
        set => SetValue(IsAccessiblePropertyNameProperty, value);
    }

    public ICommand BlockedSelectionCommand
    {
        get => (ICommand)GetValue(BlockedSelectionCommandProperty);
        set => SetValue(BlockedSelectionCommandProperty, value);
    }

    public object BlockedSelectionCommandParameter
    {
        get => GetValue(BlockedSelectionCommandParameterProperty);
        set => SetValue(BlockedSelectionCommandParameterProperty, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();

        AssociatedObject.Loaded += OnLoaded;
        AssociatedObject.SelectionChanged += OnSelectionChanged;
    }

    protected override void OnDetaching()
    {
        AssociatedObject.Loaded -= OnLoaded;
        AssociatedObject.SelectionChanged -= OnSelectionChanged;

        base.OnDetaching();
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        RememberIfAccessible(AssociatedObject.SelectedItem);
    }

    private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (handling) return;

        // Takes the first added item; if none were added, falls back to the current SelectedItem.
        var newItem = e.AddedItems != null && e.AddedItems.Count > 0
            ? e.AddedItems[0]
            : AssociatedObject.SelectedItem;

        // A cleared selection is never rejected.
        if (newItem == null) return;

        if (IsAccessible(newItem))
        {
            previousGoodItem = newItem;
            previousGoodValue = AssociatedObject.SelectedValue;
            return;
        }

        try
        {
            handling = true;

            // If nothing has been accepted yet, the selection is cleared instead of restored.
            if (previousGoodItem != null)
            {
                if (!string.IsNullOrEmpty(AssociatedObject.SelectedValuePath))
                    AssociatedObject.SelectedValue = previousGoodValue;
                else
                    AssociatedObject.SelectedItem = previousGoodItem;
            }
            else
            {
                if (!string.IsNullOrEmpty(AssociatedObject.SelectedValuePath))
                    AssociatedObject.SelectedValue = null;
                else
                    AssociatedObject.SelectedItem = null;
            }
        }
        finally
        {
            // Reset in finally so a throwing setter cannot leave later selections ignored.
            handling = false;
        }

        var command = BlockedSelectionCommand;
        // Without an explicit parameter, the command receives the rejected item.
        var parameter = BlockedSelectionCommandParameter ?? newItem;

        if (command != null && command.CanExecute(parameter))
            command.Execute(parameter);
    }


    private void RememberIfAccessible(object item)
    {
        if (item != null && IsAccessible(item))
        {
            previousGoodItem = item;
            previousGoodValue = AssociatedObject.SelectedValue;
        }
    }

    private bool IsAccessible(object item)
    {
        // The property is looked up by name through TypeDescriptor on every check, so items of
        // different types can be mixed.
        var prop = TypeDescriptor.GetProperties(item)[IsAccessiblePropertyName];

        // A missing property counts as accessible, so an item type without the named property is
        // always allowed.
        if (prop == null)
            return true;

        var value = prop.GetValue(item);

        // Only a boolean false rejects: a null or non-bool value counts as accessible.
        return value is bool b ? b : true;
    }

    /// <summary> Identifies the <see cref="IsAccessiblePropertyName"/> dependency property. </summary>
    public static readonly DependencyProperty IsAccessiblePropertyNameProperty =
        DependencyProperty.Register(nameof(IsAccessiblePropertyName), typeof(string), typeof(RejectInaccessibleSelectionBehavior));

    /// <summary> Identifies the <see cref="BlockedSelectionCommand"/> dependency property. </summary>
    public static readonly DependencyProperty BlockedSelectionCommandProperty =
        DependencyProperty.Register(nameof(BlockedSelectionCommand), typeof(ICommand), typeof(RejectInaccessibleSelectionBehavior));

    /// <summary> Identifies the <see cref="BlockedSelectionCommandParameter"/> dependency property. </summary>
    public static readonly DependencyProperty BlockedSelectionCommandParameterProperty =
        DependencyProperty.Register(nameof(BlockedSelectionCommandParameter), typeof(object), typeof(RejectInaccessibleSelectionBehavior));
}
