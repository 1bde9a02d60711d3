/*
 * Triggers a settings save whenever the attached element or any descendant commits user input. It
 * listens for text and password boxes losing focus, Enter in a TextBox, toggles being checked or
 * unchecked, selection changes, thumb drags ending and a custom AutoSaveRequest event. Each of
 * these routes to SaveAfterBindings, which queues SaveSettings on a SettingsWindowVM data context
 * at Background priority. OnDetaching removes the same handlers that OnAttached added.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Xaml.Behaviors;

namespace Dalvator;

public sealed class AutoSaveOnInputBehavior : Behavior<FrameworkElement>
{
   /// <summary>
   /// Bubbling event that descendant controls outside the built-in triggers can raise to ask for a
   /// save, which is handled the same way as the other triggers.
   /// </summary>
   public static readonly RoutedEvent AutoSaveRequestEvent =
      EventManager.RegisterRoutedEvent("AutoSaveRequest", RoutingStrategy.Bubble,
         typeof(RoutedEventHandler), typeof(AutoSaveOnInputBehavior));

   protected override void OnAttached()
   {
      base.OnAttached();

      var r = AssociatedObject;
      if (r == null)
         return;

      // handledEventsToo is true so that a control marking one of these events handled does not
      // stop the save.
      r.AddHandler(UIElement.LostKeyboardFocusEvent, new KeyboardFocusChangedEventHandler(OnLostKeyboardFocus), handledEventsToo: true);
      r.AddHandler(UIElement.PreviewKeyDownEvent, new KeyEventHandler(OnPreviewKeyDown), handledEventsToo: true);
      r.AddHandler(ToggleButton.CheckedEvent, new RoutedEventHandler(OnImmediate), handledEventsToo: true);
      r.AddHandler(ToggleButton.UncheckedEvent, new RoutedEventHandler(OnImmediate), handledEventsToo: true);
      r.AddHandler(Selector.SelectionChangedEvent, new SelectionChangedEventHandler(OnSelectionChanged), handledEventsToo: true);
      r.AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler(OnDragCompleted), handledEventsToo: true);
      r.AddHandler(AutoSaveRequestEvent, new RoutedEventHandler(OnAutoSaveRequested), handledEventsToo: true);
   }

   protected override void OnDetaching()
   {
      var r = AssociatedObject;
      if (r != null)
      {
         // RemoveHandler matches by target and method, so these fresh delegate instances remove
         // the ones added in OnAttached.
         r.RemoveHandler(UIElement.LostKeyboardFocusEvent, new KeyboardFocusChangedEventHandler(OnLostKeyboardFocus));
         r.RemoveHandler(UIElement.PreviewKeyDownEvent, new KeyEventHandler(OnPreviewKeyDown));
         r.RemoveHandler(ToggleButton.CheckedEvent, new RoutedEventHandler(OnImmediate));
         r.RemoveHandler(ToggleButton.UncheckedEvent, new RoutedEventHandler(OnImmediate));
         r.RemoveHandler(Selector.SelectionChangedEvent, new SelectionChangedEventHandler(OnSelectionChanged));
         r.RemoveHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler(OnDragCompleted));
         r.RemoveHandler(AutoSaveRequestEvent, new RoutedEventHandler(OnAutoSaveRequested));
      }

      base.OnDetaching();
   }

   private void OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
   {
      // Focus loss bubbles up from every descendant, but only text inputs count as committing a
      // value here.
      if (e.OriginalSource is TextBoxBase || e.OriginalSource is PasswordBox)
      {
         SaveAfterBindings();
      }
   }

   private void OnPreviewKeyDown(object sender, KeyEventArgs e)
   {
      if (e.Key != Key.Return)
         return;

      // TextBox only; other inputs are not treated as text entry here
      if (e.OriginalSource is TextBox tb)
      {
         // Enter does not move focus, so a Text binding that updates on focus loss would not have
         // pushed yet; this forces it before the save is queued. With no binding, the save still
         // happens.
         tb.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
         SaveAfterBindings();
      }
   }

   private void OnImmediate(object sender, RoutedEventArgs e) => SaveAfterBindings();

   private void OnSelectionChanged(object sender, SelectionChangedEventArgs e) => SaveAfterBindings();

   private void OnDragCompleted(object sender, DragCompletedEventArgs e) => SaveAfterBindings();

   private void OnAutoSaveRequested(object sender, RoutedEventArgs e) => SaveAfterBindings();

   /// <summary>
   /// Each trigger queues its own save, so one action that raises several events, such as Checked
   /// followed by SelectionChanged, saves more than once.
   /// </summary>
   private void SaveAfterBindings()
   {
      // let other bindings update in response to focus change etc. first
      AssociatedObject?.Dispatcher.BeginInvoke(new Action(() =>
      {
         // AssociatedObject is read again because the behavior may detach before the queued
         // callback runs, and then nothing is saved; any other DataContext type is ignored.
         if (AssociatedObject?.DataContext is SettingsWindowVM vm)
         {
            vm.SaveSettings();
         }
      }), DispatcherPriority.Background);
   }
}
