/*
 * Runs delegates on a Dispatcher's thread. Each overload calls the delegate directly when the
 * caller already has access (CheckAccess) and marshals it otherwise. All four overloads throw
 * ArgumentNullException for a null dispatcher or delegate. The synchronous pair block the caller
 * through Invoke. The async pair use InvokeAsync plus Unwrap, so the returned task finishes when
 * the delegate's own task does.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Dalvator;

public static class DispatcherExtensions
{
    public static void InvokeIfRequired(this Dispatcher dispatcher, Action action)
    {
        if (dispatcher == null)
        {
            throw new ArgumentNullException(nameof(dispatcher));
        }

        if (action == null)
        {
            throw new ArgumentNullException(nameof(action));
        }
        
        if (dispatcher.CheckAccess())
        {
            action();
        }
        else
        {
            // Blocks until the action has run on the dispatcher thread; the action's exceptions
            // surface here in the caller.
            dispatcher.Invoke(action);
        }
    }

    public static T? InvokeIfRequired<T>(this Dispatcher dispatcher, Func<T> func)
    {
        if (dispatcher == null)
        {
            throw new ArgumentNullException(nameof(dispatcher));
        }

        if (func == null)
        {
            throw new ArgumentNullException(nameof(func));
        }
        
        return dispatcher.CheckAccess() ? func() : dispatcher.Invoke(func);
    }
    
    public static Task InvokeIfRequiredAsync(this Dispatcher dispatcher, Func<Task> action)
    {
        if (dispatcher == null)
        {
            throw new ArgumentNullException(nameof(dispatcher));
        }

        if (action == null)
        {
            throw new ArgumentNullException(nameof(action));
        }
        
        // Without Unwrap the caller would get a Task<Task> that completes as soon as the delegate
        // returns its task, not when that task completes.
        return dispatcher.CheckAccess() ? action() : dispatcher.InvokeAsync(action).Task.Unwrap();
    }

    public static Task<T?> InvokeIfRequiredAsync<T>(this Dispatcher dispatcher, Func<Task<T?>> func)
    {
        if (dispatcher == null)
        {
            throw new ArgumentNullException(nameof(dispatcher));
        }

        if (func == null)
        {
            throw new ArgumentNullException(nameof(func));
        }
        
        return dispatcher.CheckAccess() ? func() : dispatcher.InvokeAsync(func).Task.Unwrap();
    }
}
