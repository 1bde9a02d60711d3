/*
 * Opens progress windows for long operations and wraps them in sessions that callers dispose. With
 * showUi false it returns a NullProgressSession around the caller's token and creates no window.
 * Otherwise the session is built on the dispatcher thread. The window's owner is the given Window,
 * or the native handle, or else the settings window.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Extensions.DependencyInjection;
using Solvivio.Presentation.Windows.SettingsWindow;
using VelreTix.Services.Progress;
using VelreTix.Services.Progress.Windows;

namespace VelreTix.Services.Progress;

public class ProgressWindowService : IProgressWindowService
{
    private readonly SettingsWindow settingsWindow;
    private readonly System.Windows.Threading.Dispatcher dispatcher;
    private readonly IServiceProvider serviceProvider;

    public ProgressWindowService(SettingsWindow settingsWindow, System.Windows.Threading.Dispatcher dispatcher, IServiceProvider serviceProvider)
    {
        this.settingsWindow = settingsWindow;
        this.dispatcher = dispatcher;
        this.serviceProvider = serviceProvider;
    }

    public IProgressSession TryShow(string message, bool showUi, Window? owner = null, CancellationToken externalToken = default)
    {
        if (!showUi)
        {
            return new NullProgressSession(externalToken);
        }

        // The owner is set through a delegate, so one CreateSession serves both overloads.
        return dispatcher.InvokeIfRequired(() => CreateSession(message, externalToken, owner != null ? w => w.Owner = owner : null));
    }

    public IProgressSession TryShow(string message, bool showUi, nint ownerHwnd, CancellationToken externalToken = default)
    {
        if (!showUi)
        {
            return new NullProgressSession(externalToken);
        }

        // A zero handle means no owner, so the settings window is used instead.
        // WindowInteropHelper sets a native owner for windows that WPF does not manage.
        return dispatcher.InvokeIfRequired(() => CreateSession(message, externalToken, ownerHwnd != IntPtr.Zero ? w => new WindowInteropHelper(w) { Owner = ownerHwnd } : null));
    }

    private IProgressSession CreateSession(string message, CancellationToken externalToken, Action<Window>? applyOwner)
    {
        // The linked source lets the window cancel on its own and still follows the caller's
        // token. The returned session disposes it.
        var cts = CancellationTokenSource.CreateLinkedTokenSource(externalToken);
        // The view model receives the token source and message as constructor arguments; the other
        // arguments come from the container.
        var vm = ActivatorUtilities.CreateInstance<ProgressWindowVM>(serviceProvider, cts, message);
        var window = serviceProvider.GetRequiredService<ProgressWindow>();

        window.DataContext = vm;

        // Ownership is set before Show, as WPF requires.
        if (applyOwner != null)
        {
            applyOwner(window);
        }
        else
        {
            window.Owner = settingsWindow;
        }

        window.Show();

        return new RealProgressSession(window, vm, cts);
    }
}
