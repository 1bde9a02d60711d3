using System;

namespace Dalvator;

/// <summary>
/// A window intended for showing panels. It can be shown and hidden without flickering and without
/// interfering with other panel windows, because controlling visibility with Window.Show/Hide can only be done serially.
/// </summary>
public class PanelWindow : ForceClosableWindow
{
    /// <summary>
    /// A window hidden through opacity stays visible to the system, so both conditions are checked.
    /// </summary>
    public bool IsShown => IsVisible && Opacity > 0;

    public void ShowWindow()
    {
        ShowForSystem();
        Opacity = 1;
    }

    public void HideWindow()
    {
        Opacity = 0;
    }

    public void EnsureLayoutUpdated()
    {
        ShowForSystem();
        UpdateLayout();
    }

    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);

        // Opacity-based hiding needs a layered window.
        if (!AllowsTransparency)
        {
            throw new InvalidOperationException("Panel window must be layered (AllowsTransparency).");
        }

        // Starts transparent so Show() displays nothing until ShowWindow.
        Opacity = 0;
    }

    private void ShowForSystem()
    {
        if (IsVisible)
        {
            return;
        }

        // Windows seems to be reluctant to show windows if they have NaN size initially.
        if (double.IsNaN(Width)) Width = 1;
        if (double.IsNaN(Height)) Height = 1;
        Show();
    }
}
