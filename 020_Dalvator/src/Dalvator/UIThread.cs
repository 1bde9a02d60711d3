/*
 * Records the UI thread's managed id once, through Initialize. Ensure throws
 * InvalidOperationException when called before Initialize or from any other thread. The field is
 * volatile, so an id written on one thread is seen by checks on others.
 */
using System;
using System.Threading;
using System.Windows.Threading;

namespace Dalvator;

public static class UIThread
{
    private static volatile int uiThreadId;

    public static void Initialize(Dispatcher dispatcher)
    {
        if (dispatcher == null)
        {
            throw new ArgumentNullException(nameof(dispatcher));
        }

        uiThreadId = dispatcher.Thread.ManagedThreadId;
    }

    public static void Ensure(string typeName, string memberName)
    {
        // Read once into a local, so the zero test, the comparison and the message all use the
        // same value.
        int uiThreadId = Dalvator.UIThread.uiThreadId;
        if (uiThreadId == 0)
        {
            throw new InvalidOperationException("UI thread is not captured. Call UiThread.Initialize(Application.Current.Dispatcher) at startup.");
        }

        int currentManagedThreadId = Thread.CurrentThread.ManagedThreadId;
        if (currentManagedThreadId != uiThreadId)
        {
            throw new InvalidOperationException(
                $"{typeName}.{memberName} must be accessed on the UI thread. Current TID: {currentManagedThreadId}, UI TID: {uiThreadId}."
            );
        }
    }
}
