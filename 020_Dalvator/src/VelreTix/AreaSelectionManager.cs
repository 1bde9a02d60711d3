/*
 * Holds the one selected screen rectangle and the overlay view model that owns it, and raises
 * AreaChanged only when either value actually changes.
 */
using System;
using System.Windows;

namespace VelreTix;

public class AreaSelectionManager
{
    public event EventHandler? AreaChanged;

    public Rect Area { get; private set; }
    public OverlayWindowVM? Owner { get; private set; }
    public bool HasArea => Area.Width > 0 && Area.Height > 0;

    public void SetArea(Rect area, OverlayWindowVM? owner)
    {
        if (area == Rect.Empty) throw new ArgumentException("Rect.Empty", nameof(area));
        // A non-empty area must have an owner, while Clear can still pass a zero-size rect with no
        // owner.
        if (owner == null && area.Width > 0 && area.Height > 0) throw new ArgumentNullException(nameof(owner));

        if (area != Area || owner != Owner)
        {
            Area = area;
            Owner = owner;
            AreaChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public void Clear()
    {
        SetArea(new Rect(), null);
    }
}
