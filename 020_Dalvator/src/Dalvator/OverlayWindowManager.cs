/*
 * Builds one overlay context per monitor in the virtual screen and keeps the contexts keyed by
 * their view model. Lookups go by view model, by monitor name, or by the AreaSelectionManager's
 * current owner. ShowAll puts each window on its monitor, and CloseAllExceptSelected disposes and
 * drops every context except the one owning the selected area. Disposing the manager disposes the
 * remaining contexts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Common;

namespace Dalvator;

public sealed class OverlayWindowManager<TContext> : BaseDisposable
    where TContext : OverlayWindowContext
{
    #region Private Fields

    private readonly AreaSelectionManager areaSelectionManager;

    /// <summary>
    /// Keyed by view model, so Add throws if the factory returns the same view model for two
    /// monitors.
    /// </summary>
    private readonly Dictionary<OverlayWindowVM, TContext> contexts = new();

    #endregion

    #region Public Properties

    /// <summary>
    /// A live view of the dictionary, so it shrinks after CloseAllExceptSelected.
    /// </summary>
    public IReadOnlyCollection<TContext> Contexts => contexts.Values;

    #endregion

    #region Constructors

    public OverlayWindowManager(AreaSelectionManager areaSelectionManager, Func<MonitorInfo, TContext> contextFactory)
    {
        this.areaSelectionManager = areaSelectionManager ?? throw new ArgumentNullException(nameof(areaSelectionManager));

        if (contextFactory is null)
        {
            throw new ArgumentNullException(nameof(contextFactory));
        }

        foreach (var monitor in VirtualScreen.GetMonitors())
        {
            var overlayWindowContext = contextFactory(monitor);

            if (overlayWindowContext is null)
            {
                throw new InvalidOperationException("Overlay window context factory returned null.");
            }

            contexts.Add(overlayWindowContext.OverlayWindowVM, overlayWindowContext);
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Returns null when no area is selected, and throws KeyNotFoundException if the owner's
    /// context has already been removed.
    /// </summary>
    public TContext GetSelectedContext()
    {
        if (!areaSelectionManager.HasArea)
        {
            return default(TContext)!;
        }

        return contexts[areaSelectionManager.Owner!];
    }

    public TContext GetContext(OverlayWindowVM overlayWindowVM)
    {
        if (overlayWindowVM is null)
        {
            throw new ArgumentNullException(nameof(overlayWindowVM));
        }

        return contexts[overlayWindowVM];
    }

    public TContext GetContextForMonitor(string monitorName)
    {
        if (monitorName is null)
        {
            throw new ArgumentNullException(nameof(monitorName));
        }

        var context = contexts.Values.FirstOrDefault(x => x.Monitor.MonitorName == monitorName);
        if (context is null)
        {
            throw new KeyNotFoundException($"Overlay window context for monitor \"{monitorName}\" not found");
        }

        return context;
    }

    public void ShowAll()
    {
        foreach (var context in contexts.Values)
        {
            // The window is shown first so its handle exists, then moved to the monitor's top-left
            // point, then maximized so it fills that monitor.
            context.OverlayWindow.Show();
            context.OverlayWindow.SetPosition(context.Monitor.GetRectangle().Location);
            context.OverlayWindow.WindowState = WindowState.Maximized;
        }
    }

    public void CreateSelectionHints(Func<OverlayWindowVM, FloatingObjectVM> hintFactory)
    {
        if (hintFactory is null)
        {
            throw new ArgumentNullException(nameof(hintFactory));
        }

        foreach (var context in contexts.Values)
        {
            var hint = hintFactory(context.OverlayWindowVM);
            // Each hint starts at the cursor position as seen from its own window.
            hint.UpdateFloatingObjectPosition(context.OverlayWindow.GetCursorPosition());
            context.OverlayWindowVM.FloatingObject = hint;
        }
    }

    public void CloseAllExceptSelected()
    {
        // With no selected area this is null, so the loop disposes and removes every context.
        var selectedContext = GetSelectedContext();
        // Loops over a ToList snapshot because removing from a Dictionary while enumerating it
        // throws.
        foreach (var context in contexts.ToList())
        {
            if (context.Value != selectedContext)
            {
                context.Value.Dispose();
                contexts.Remove(context.Key);
            }
        }
    }

    #endregion

    #region Protected Methods

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            foreach (var context in contexts.Values)
            {
                context.Dispose();
            }

            contexts.Clear();
        }
    }

    #endregion
}
