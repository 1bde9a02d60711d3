/*
 * Indexes overlay windows by the OverlayWindowVM each one carries as its DataContext, and reports
 * which window holds the current selection. The selected view model is the AreaSelectionManager's
 * owner, but only while that manager reports a non-empty area. Lookups use the dictionary indexer,
 * so a view model not supplied at construction throws KeyNotFoundException.
 */
using System.Collections.Generic;

namespace VelreTix;

public class OverlayWindowManager
{
    public IReadOnlyCollection<OverlayWindow> Windows => windows.Values;
    public IReadOnlyCollection<OverlayWindowVM> WindowVMs => windows.Keys;

    private readonly Dictionary<OverlayWindowVM, OverlayWindow> windows = new();
    private readonly AreaSelectionManager areaSelectionManager;

    public OverlayWindowManager(IEnumerable<OverlayWindow> windows, AreaSelectionManager areaSelectionManager)
    {
        foreach (OverlayWindow window in windows)
        {
            this.windows[(window.DataContext as OverlayWindowVM)!] = window;
        }

        this.areaSelectionManager = areaSelectionManager;
    }

    public OverlayWindowVM? GetSelectedWindowVM()
    {
        return areaSelectionManager.HasArea ? areaSelectionManager.Owner : null;
    }

    public OverlayWindow? GetSelectedWindow()
    {
        return GetSelectedWindowVM() is { } windowVM ? windows[windowVM] : null;
    }

    public OverlayWindow GetWindowForVM(OverlayWindowVM windowVM)
    {
        return windows[windowVM];
    }
}
