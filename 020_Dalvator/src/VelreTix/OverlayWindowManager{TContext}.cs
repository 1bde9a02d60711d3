/*
 * Creates one overlay context per monitor at construction and indexes the contexts by their view
 * model. When the area selection manager has an area, its Owner picks the selected context, which
 * both GetSelectedContext and HideAllExceptSelected use. ShowAll places each window on its monitor
 * and maximizes it. Disposal disposes every context, which closes its window, and then empties the
 * map.
 */
using Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelreTix;

public sealed class OverlayWindowManager<TContext> : BaseDisposable where TContext : OverlayWindowContext
{
    public IReadOnlyCollection<TContext> Contexts => contexts.Values;

    public OverlayWindowManager(AreaSelectionManager areaSelectionManager, Func<MonitorInfo, TContext> contextFactory)
    {
        this.areaSelectionManager = areaSelectionManager ?? throw new ArgumentNullException(nameof(areaSelectionManager));
        if (contextFactory == null)
        {
            throw new ArgumentNullException(nameof(contextFactory));
        }

        // The monitor set is read once here, so monitors added later get no context.
        var monitors = VirtualScreen.GetMonitors();
        foreach (var monitor in monitors)
        {
            TContext context = contextFactory(monitor) ?? throw new InvalidOperationException("Overlay window context factory returned null.");
            // Add throws if two contexts share one view model, so the factory must return a
            // distinct view model for each monitor.
            contexts.Add(context.OverlayWindowVM, context);
        }
    }

    public TContext GetSelectedContext()
    {
        if (!areaSelectionManager.HasArea)
        {
            // When no area is selected the result is null, and HideAllExceptSelected then hides
            // every window.
            return null;
        }

        // Throws KeyNotFoundException if Owner is not one of this manager's view models.
        return contexts[areaSelectionManager.Owner];
    }

    public TContext GetContext(OverlayWindowVM overlayWindowVM)
    {
        if (overlayWindowVM == null)
        {
            throw new ArgumentNullException(nameof(overlayWindowVM));
        }

        return contexts[overlayWindowVM];
    }

    public TContext GetContextForMonitor(string monitorName)
    {
        if (monitorName == null)
        {
            throw new ArgumentNullException(nameof(monitorName));
        }

        // Names are matched exactly. If two monitors share a name, the first one in dictionary
        // order wins.
        TContext? context = contexts.Values.FirstOrDefault(x => x.Monitor.MonitorName == monitorName);
        if (context == null)
        {
            throw new KeyNotFoundException("Overlay window context for monitor \"" + monitorName + "\" not found");
        }

        return context;
    }

    public void ShowAll()
    {
        foreach (TContext context in contexts.Values)
        {
            // The window is shown and moved onto its monitor before being maximized, so it
            // maximizes on that monitor.
            context.OverlayWindow.Show();
            context.OverlayWindow.SetPosition(context.Monitor.GetRectangle().Location);
            context.OverlayWindow.WindowState = System.Windows.WindowState.Maximized;
        }
    }

    public void HideAllExceptSelected()
    {
        OverlayWindow? activeOverlayWindow = GetSelectedContext()?.OverlayWindow;
        foreach (TContext context in contexts.Values)
        {
            if (context.OverlayWindow != activeOverlayWindow)
            {
                context.OverlayWindow.Hide();
            }
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Each context's Dispose force-closes its window. The map is then cleared so the
            // getters no longer find any context.
            foreach (TContext context in contexts.Values)
            {
                context.Dispose();
            }
            contexts.Clear();
        }
    }

    private readonly AreaSelectionManager areaSelectionManager;
    private readonly Dictionary<OverlayWindowVM, TContext> contexts = new Dictionary<OverlayWindowVM, TContext>();
}
