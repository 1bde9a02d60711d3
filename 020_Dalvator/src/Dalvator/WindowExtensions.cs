/*
 * Positions WPF windows in screen pixels by calling SetWindowPos on their HWND. Moves to a monitor
 * with a different DPI take two steps: the window first jumps to that monitor's top-left, so it
 * adopts the monitor's DPI, and then to the exact point. ShowDialogCentered builds on this: it
 * keeps a modal window cloaked until its first render and re-centers it over a rect from the
 * caller whenever the window's DPI or the display settings change. A failed SetWindowPos call
 * throws WinApiException, wrapping the Win32 error.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Win32;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Dwm;
using Windows.Win32.Graphics.Gdi;
using Windows.Win32.UI.WindowsAndMessaging;
using Common;

namespace Dalvator;

public static class WindowExtensions
{
    /// <summary>
    /// Rounds to whole pixels with Math.Round (banker's rounding) and delegates to the integer
    /// overload.
    /// </summary>
    public static void SetPosition(this Window window, Point position, bool activate = true)
    {
        SetPosition(
            window,
            new System.Drawing.Point((int)Math.Round(position.X), (int)Math.Round(position.Y)),
            activate
        );
    }

    /// <summary>
    /// Needs the window's HWND to exist; WindowInteropHelper.Handle is zero until the window's
    /// source has been created.
    /// </summary>
    public static void SetPosition(this Window window, System.Drawing.Point position, bool activate = true)
    {
        HWND handle = new(new WindowInteropHelper(window).Handle);
        // Only the position changes: size and Z-order are kept, and activation is also suppressed
        // when activate is false.
        SET_WINDOW_POS_FLAGS setWindowPosFlags = SET_WINDOW_POS_FLAGS.SWP_NOSIZE | SET_WINDOW_POS_FLAGS.SWP_NOZORDER;
        if (!activate)
        {
            setWindowPosFlags |= SET_WINDOW_POS_FLAGS.SWP_NOACTIVATE;
        }

        if (!PInvoke.SetWindowPos(handle, HWND.Null, position.X, position.Y, 0, 0, setWindowPosFlags))
        {
            throw new WinApiException("SetWindowPos()", new Win32Exception());
        }
    }

    /// <summary>
    /// Example: for a window on a 96-DPI monitor and a target point on a 144-DPI monitor, the
    /// window is first placed at that monitor's top-left without activation, so Windows rescales
    /// it, and is then moved to the point itself.
    /// </summary>
    public static void SetPositionAcrossDpi(this Window window, Point position, bool activate = true)
    {
        System.Drawing.Point point = position.ToIntPoint();
        MonitorInfo monitor = new MonitorInfo(
            PInvoke.MonitorFromPoint(point, MONITOR_FROM_FLAGS.MONITOR_DEFAULTTONEAREST)
        );

        // Compares the window's current horizontal DPI, rounded, with the monitor's DPI; when they
        // are equal, one move is enough.
        if ((int)Math.Round(VisualTreeHelper.GetDpi(window).PixelsPerInchX) != monitor.GetDpi())
        {
            // Move window to target monitor before settings position because position is interpreted in this window's DPI
            SetPosition(window, monitor.GetRectangle().Location, false);
        }

        SetPosition(window, position, activate);
    }

    /// <summary>
    /// Returns early for an unchanged owner, so the Z-order refresh below runs only on a real
    /// change.
    /// </summary>
    public static void SetOwner(this Window window, Window owner)
    {
        if (window.Owner == owner)
        {
            return;
        }

        window.Owner = owner;
        // Changing owner invalidates z position, so we need to at least z position, although z position has not changed
        if (!PInvoke.SetWindowPos(
                new HWND(new WindowInteropHelper(window).Handle),
                HWND.Null,
                0,
                0,
                0,
                0,
                SET_WINDOW_POS_FLAGS.SWP_NOACTIVATE | SET_WINDOW_POS_FLAGS.SWP_NOMOVE | SET_WINDOW_POS_FLAGS.SWP_NOSIZE
            ))
        {
            throw new WinApiException("SetWindowPos()", new Win32Exception());
        }
    }
    
    /// <summary>
    /// Shows the window modally and returns ShowDialog's result. Placement asks screenRectProvider
    /// for a fresh rect every time, so it can follow a target that moves between DPI or display
    /// changes.
    /// </summary>
    public static bool? ShowDialogCentered(this Window window, Func<Rect> screenRectProvider)
    {
        // Cloaks as soon as the HWND exists, so the window is not visible at its default position
        // before it is centered.
        window.SourceInitialized += (_, _) => SetCloaked(window, true);

        // After the first render the window's size is known, so placement runs; uncloaking is
        // queued at Loaded priority, which is below Render, so pending rendering work goes first.
        window.ContentRendered += (_, _) =>
        {
            InvalidatePlacement();
            window.Dispatcher.InvokeAsync(
                () => { SetCloaked(window, false); },
                DispatcherPriority.Loaded
            );
        };

        // DpiChanged is a routed event, so the OriginalSource check ignores the same event when it
        // comes from child elements.
        window.DpiChanged += (_, e) =>
        {
            if (e.OriginalSource == window)
            {
                // SetWindowPos responsible for WM_DPICHANGED will return before we get here, so we have to wait until its done
                window.Dispatcher.BeginInvoke(InvalidatePlacement, DispatcherPriority.Loaded);
            }
        };

        // SystemEvents is static and would hold this handler, and through it the window; the
        // finally block detaches it however ShowDialog ends.
        SystemEvents.DisplaySettingsChanged += OnDisplaySettingsChanged;
        try
        {
            return window.ShowDialog();
        }
        finally
        {
            SystemEvents.DisplaySettingsChanged -= OnDisplaySettingsChanged;
        }

        void OnDisplaySettingsChanged(object? sender, EventArgs e)
        {
            // Register a callback that will be invoked after the window.Dpi property updated.
            window.Dispatcher.BeginInvoke(InvalidatePlacement, DispatcherPriority.Background);
        }

        // Finds the monitor nearest the provider's rect, first moves the window onto it if the
        // DPIs differ, then centers the window over the rect and clamps it into the monitor's
        // working area.
        void InvalidatePlacement()
        {
            PresentationSource presentationSource = PresentationSource.FromVisual(window);

            if (presentationSource == null)
            {
                // Window is not displayed yet - there is nothing to invalidate
                return;
            }

            // Returns without moving anything while the window has no presentation source.
            Rect screenRect = screenRectProvider();

            // Set window position on another monitor in target window's Dpi coordinates
            RECT screenRectangle = screenRect.ToRectangle();
            MonitorInfo monitor = new(PInvoke.MonitorFromRect(in screenRectangle, MONITOR_FROM_FLAGS.MONITOR_DEFAULTTONEAREST));

            if ((int)Math.Round(VisualTreeHelper.GetDpi(window).PixelsPerInchX) != monitor.GetDpi())
            {
                SetPosition(window, monitor.GetRectangle().Location, false);
            }

            Rect actualRect = window.GetScreenRect();

            // Example: a 400x300 target at (1000, 500) and a 200x100 window give (1100, 600);
            // MoveInsideRect then shifts the result back inside the working area if it sticks out.
            Rect centered = new Rect(
                    screenRect.X + ((screenRect.Width - actualRect.Width) / 2),
                    screenRect.Y + ((screenRect.Height - actualRect.Height) / 2),
                    actualRect.Width,
                    actualRect.Height
                )
                .MoveInsideRect(monitor.GetWorkingArea().ToRect());
            
            // Unlike the preliminary monitor hop, this final move activates the window.
            window.SetPosition(centered.Location, true);
        }
    }

    /// <summary>
    /// Sets DWMWA_CLOAK on the window's HWND: true hides the window while it keeps existing and
    /// laying out, false shows it again.
    /// </summary>
    private static void SetCloaked(this Window window, bool cloaked)
    {
        HWND hwnd = new(new WindowInteropHelper(window).Handle);
        BOOL disableTransitions = cloaked;
        unsafe
        {
            PInvoke.DwmSetWindowAttribute(hwnd, DWMWINDOWATTRIBUTE.DWMWA_CLOAK, &disableTransitions, (uint)sizeof(BOOL));
        }
    }
    
    public static Rect GetScreenRect(this Window window)
    {
        // Maps the window's top-left and bottom-right corners from device-independent units to
        // screen pixels.
        return window.RectToScreen(new Rect(0, 0, window.ActualWidth, window.ActualHeight));
    }
    
    /// <summary>
    /// Moves without activating, and only when clamping actually changes the location, so an
    /// already-inside window causes no SetWindowPos call.
    /// </summary>
    public static void MoveInsideRect(this Window window, Rect boundingRect)
    {
        Rect windowRect = window.GetScreenRect();
        Rect movedRect = windowRect.MoveInsideRect(boundingRect);
        if (movedRect.Location != windowRect.Location)
        {
            window.SetPosition(movedRect.Location, false);
        }
    }
    
    /// <summary>
    /// Uses the nearest monitor, so a window outside every screen still gets one.
    /// </summary>
    public static MonitorInfo GetMonitor(this Window window)
    {
        return new MonitorInfo(
            PInvoke.MonitorFromWindow(new HWND(new WindowInteropHelper(window).Handle), MONITOR_FROM_FLAGS.MONITOR_DEFAULTTONEAREST)
        );
    }
}
