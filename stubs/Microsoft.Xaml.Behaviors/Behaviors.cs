// Stand-in for the Microsoft.Xaml.Behaviors.Wpf package (not served): Behavior<T>, Interaction.Behaviors and
// Interaction.Triggers, EventTrigger and InvokeCommandAction (with PassEventArgsToCommand), only as much as
// this program uses. The attached objects are Freezables so bindings on them see the host's DataContext.
using System;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/xaml/behaviors", "Microsoft.Xaml.Behaviors")]

namespace Microsoft.Xaml.Behaviors;

public abstract class AttachableObject : Freezable
{
    public DependencyObject? AssociatedObject { get; private set; }

    public void Attach(DependencyObject associatedObject)
    {
        AssociatedObject = associatedObject;
        OnAttached();
    }

    public void Detach()
    {
        OnDetaching();
        AssociatedObject = null;
    }

    protected virtual void OnAttached() { }

    protected virtual void OnDetaching() { }

    protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType())!;
}

public abstract class Behavior : AttachableObject { }

public abstract class Behavior<T> : Behavior where T : DependencyObject
{
    protected new T AssociatedObject => (T)base.AssociatedObject!;
}

/// <summary> Attaches its items to the owner it was attached to, and detaches the ones removed. </summary>
public abstract class AttachableCollection<T> : FreezableCollection<T> where T : AttachableObject
{
    private DependencyObject? owner;

    protected AttachableCollection() =>
        ((INotifyCollectionChanged)this).CollectionChanged += (_, e) =>
        {
            if (owner == null) return;
            foreach (T item in e.OldItems ?? Array.Empty<T>()) item.Detach();
            foreach (T item in e.NewItems ?? Array.Empty<T>()) item.Attach(owner);
        };

    internal void Attach(DependencyObject associatedObject)
    {
        owner = associatedObject;
        foreach (var item in this) item.Attach(owner);
    }
}

public sealed class BehaviorCollection : AttachableCollection<Behavior>
{
    protected override Freezable CreateInstanceCore() => new BehaviorCollection();
}

public sealed class TriggerCollection : AttachableCollection<TriggerBase>
{
    protected override Freezable CreateInstanceCore() => new TriggerCollection();
}

public sealed class TriggerActionCollection : AttachableCollection<TriggerAction>
{
    protected override Freezable CreateInstanceCore() => new TriggerActionCollection();
}

public static class Interaction
{
    private static readonly DependencyProperty BehaviorsProperty =
        DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction));

    private static readonly DependencyProperty TriggersProperty =
        DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction));

    public static BehaviorCollection GetBehaviors(DependencyObject obj) => Get<BehaviorCollection, Behavior>(obj, BehaviorsProperty);

    public static TriggerCollection GetTriggers(DependencyObject obj) => Get<TriggerCollection, TriggerBase>(obj, TriggersProperty);

    private static TCollection Get<TCollection, TItem>(DependencyObject obj, DependencyProperty property)
        where TCollection : AttachableCollection<TItem>, new()
        where TItem : AttachableObject
    {
        if (obj.GetValue(property) is not TCollection collection)
        {
            collection = new TCollection();
            obj.SetValue(property, collection);
            collection.Attach(obj);
        }
        return collection;
    }
}

public abstract class TriggerAction : AttachableObject
{
    protected internal abstract void Invoke(object? parameter);
}

[ContentProperty(nameof(Actions))]
public abstract class TriggerBase : AttachableObject
{
    private static readonly DependencyPropertyKey ActionsPropertyKey =
        DependencyProperty.RegisterReadOnly(nameof(Actions), typeof(TriggerActionCollection), typeof(TriggerBase), null);

    protected TriggerBase() => SetValue(ActionsPropertyKey, new TriggerActionCollection());

    public TriggerActionCollection Actions => (TriggerActionCollection)GetValue(ActionsPropertyKey.DependencyProperty);

    protected override void OnAttached() => Actions.Attach(AssociatedObject!);

    protected void InvokeActions(object? parameter)
    {
        foreach (var action in Actions) action.Invoke(parameter);
    }
}

/// <summary> Runs its actions, with the event args, when the associated object raises the named event. </summary>
public class EventTrigger : TriggerBase
{
    public static readonly DependencyProperty EventNameProperty =
        DependencyProperty.Register(nameof(EventName), typeof(string), typeof(EventTrigger), new PropertyMetadata("Loaded"));

    private EventInfo? eventInfo;
    private Delegate? handler;

    public string EventName
    {
        get => (string)GetValue(EventNameProperty);
        set => SetValue(EventNameProperty, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();
        eventInfo = AssociatedObject!.GetType().GetEvent(EventName)
            ?? throw new ArgumentException($"{AssociatedObject.GetType().Name} has no event {EventName}");
        handler = Delegate.CreateDelegate(eventInfo.EventHandlerType!, this,
            typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance)!);
        eventInfo.AddEventHandler(AssociatedObject, handler);
    }

    protected override void OnDetaching() => eventInfo?.RemoveEventHandler(AssociatedObject, handler);

    private void OnEvent(object sender, EventArgs e) => InvokeActions(e);
}

public sealed class InvokeCommandAction : TriggerAction
{
    public static readonly DependencyProperty CommandProperty =
        DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(InvokeCommandAction));

    public static readonly DependencyProperty CommandParameterProperty =
        DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(InvokeCommandAction));

    public static readonly DependencyProperty PassEventArgsToCommandProperty =
        DependencyProperty.Register(nameof(PassEventArgsToCommand), typeof(bool), typeof(InvokeCommandAction));

    public ICommand? Command
    {
        get => (ICommand?)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public object? CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }

    public bool PassEventArgsToCommand
    {
        get => (bool)GetValue(PassEventArgsToCommandProperty);
        set => SetValue(PassEventArgsToCommandProperty, value);
    }

    protected internal override void Invoke(object? parameter)
    {
        var commandParameter = CommandParameter ?? (PassEventArgsToCommand ? parameter : null);
        if (Command?.CanExecute(commandParameter) == true)
            Command.Execute(commandParameter);
    }
}
