/*
 * Opens a progress window for long work and returns a session for reporting progress, changing the
 * message and observing cancellation. With showUi false it returns a windowless session that holds
 * only the caller's token. Otherwise both overloads build the window through
 * dispatcher.InvokeIfRequired and differ only in how the window's owner is set.
 */
using System;
using System.Threading;
using System.Windows;
using Dalvator.Common;
using Microsoft.Extensions.DependencyInjection;

namespace Dalvator.Services.Progress;

public class ProgressWindowService : IProgressWindowService
{
    private readonly SettingsWindow settingsWindow;
    private readonly System.Windows.Threading.Dispatcher dispatcher;
    private readonly IServiceProvider serviceProvider;

    public ProgressWindowService(
        SettingsWindow settingsWindow, System.Windows.Threading.Dispatcher dispatcher, IServiceProvider serviceProvider)
    {
        this.settingsWindow = settingsWindow;
        this.dispatcher = dispatcher;
        this.serviceProvider = serviceProvider;
    }

    public IProgressSession TryShow(
        string message, bool showUi, Window? owner = null, CancellationToken externalToken = default)
    {
        if (!showUi)
        {
            return new NullProgressSession(externalToken);
        }

        // A null owner yields no owner action, so CreateSession falls back to the settings window
        // as owner.
        return dispatcher.InvokeIfRequired(() => CreateSession(message, externalToken,
            owner is null ? null : w => w.Owner = owner));
    }

    public IProgressSession TryShow(
        string message, bool showUi, nint ownerHwnd, CancellationToken externalToken = default)
    {
        if (!showUi)
        {
            return new NullProgressSession(externalToken);
        }

        return dispatcher.InvokeIfRequired(() => CreateSession(message, externalToken,
            ownerHwnd == IntPtr.Zero ? null : w =>
            {
                // A native handle can't go in Window.Owner, so it is set through the interop
                // helper; a zero handle keeps the settings-window default.
                var interop = new System.Windows.Interop.WindowInteropHelper(w);
                interop.Owner = ownerHwnd;
            }));
    }

    private IProgressSession CreateSession(
        string message, CancellationToken externalToken, Action<Window>? applyOwner)
    {
        // Linked so that cancelling externalToken also cancels the session token; the view model
        // receives the source itself.
        var cts = CancellationTokenSource.CreateLinkedTokenSource(externalToken);
        var vm = ActivatorUtilities.CreateInstance<ProgressWindowVM>(serviceProvider, cts, message);
        var window = serviceProvider.GetRequiredService<ProgressWindow>();
        window.DataContext = vm;
        if (applyOwner is not null)
            applyOwner(window);
        else
            window.Owner = settingsWindow;
        window.Show();
        return new RealProgressSession(window, vm, cts);
    }
}
