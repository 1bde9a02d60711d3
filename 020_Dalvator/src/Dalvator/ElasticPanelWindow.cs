/*
 * Grows a layered panel window to a fixed larger host size when any collapsible section starts
 * expanding, and shrinks it back to the bare panel once the last one has collapsed, keeping the
 * anchor point of the panel still on screen. Routed events from CollapsibleDecorator update two
 * sets: the expanded set decides between growing and shrinking, and the animating set blocks
 * dragging. MeasureSizeLimits must run once the panels exist; until then animations stay off and
 * UpdateWindowSize does nothing. Each resize first shows a snapshot of the current panel through
 * UpdateLayeredWindow at the new geometry, and only then lets WPF re-lay out the content, so the
 * jump is not visible.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Common;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Gdi;
using Windows.Win32.UI.WindowsAndMessaging;

namespace Dalvator;

/// <summary>
/// A draggable panel window which can expand and collapse to reveal additional panels.
/// The regions of the window move with respect to the resizing, simulating a projectile sheet movement.
/// </summary>
public class ElasticPanelWindow : DraggablePanelWindow
{
    /// <summary>
    /// Fraction of the panel width that stays fixed on screen while resizing: 0 keeps the left
    /// edge, 1 the right edge, 0.5 the center.
    /// </summary>
    public double HorizontalAnchorFactor { get; set; }
    public double VerticalAnchorFactor { get; set; }

    /// <summary>
    /// Panel bounds come from the content host, so they follow its animated content rectangle
    /// rather than the window size.
    /// </summary>
    public override Rect PanelRect => contentHost.ContentRect;
    public Size MinContentSize { get; private set; }
    public Size MaxContentSize { get; private set; }
    
    /// <summary>
    /// A set, so a repeated Expanding event from the same decorator is counted once; only its count
    /// matters for growing or shrinking.
    /// </summary>
    private readonly HashSet<CollapsibleDecorator> expandedDecorators = [];
    /// <summary>
    /// Non-empty while any expand or collapse animation runs; OnMouseLeftButtonDown then ignores
    /// drag starts.
    /// </summary>
    private readonly HashSet<CollapsibleDecorator> animatingDecorators = [];
    private ElasticContentHost contentHost;
    private bool sizeLimitsMeasured;

    public ElasticPanelWindow()
    {
        // Animations are set up later since measuring sizes requires instantiated panels
        CollapsibleDecorator.SetAnimationEnabled(this, false);
        AddHandler(CollapsibleDecorator.ExpandingEvent, new RoutedEventHandler(Decorator_Expanding));
        AddHandler(CollapsibleDecorator.ExpandedEvent, new RoutedEventHandler(Decorator_Expanded));
        AddHandler(CollapsibleDecorator.CollapsingEvent, new RoutedEventHandler(Decorator_Collapsing));
        AddHandler(CollapsibleDecorator.CollapsedEvent, new RoutedEventHandler(Decorator_Collapsed));
    }

    /// <summary>
    /// Min keeps the smaller of the current and the measured minimum per axis, and Max the larger
    /// of the current and the rounded-up measured maximum; for example current 200x100 and minimum
    /// 150x120 give 150x100. Enabling animations and calling UpdateWindowSize afterwards applies
    /// whatever expansion state already exists.
    /// </summary>
    public void MeasureSizeLimits()
    {
        var minSize = MeasureMinContentSize();
        var maxSize = MeasureMaxContentSize();
        var contentSize = MeasureContentSize();
        MinContentSize = new Size(Math.Min(contentSize.Width, minSize.Width), Math.Min(contentSize.Height, minSize.Height));
        MaxContentSize = new Size(Math.Max(contentSize.Width, Math.Ceiling(maxSize.Width)), Math.Max(contentSize.Height, Math.Ceiling(maxSize.Height)));
        sizeLimitsMeasured = true;
        CollapsibleDecorator.SetAnimationEnabled(this, true);
        UpdateWindowSize();
    }

    /// <summary>
    /// Unless overridden, both limits equal the current content size.
    /// </summary>
    protected virtual Size MeasureMinContentSize() => MeasureContentSize();

    protected virtual Size MeasureMaxContentSize() => MeasureContentSize();

    protected Size MeasureContentSize()
    {
        // Forces a synchronous measure and arrange so ContentSize reflects the current expansion
        // state rather than a stale one.
        UpdateLayout();
        return contentHost.ContentSize;
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        contentHost = (ElasticContentHost)GetTemplateChild("PART_ContentHost")!;
    }

    /// <summary>
    /// Example: a rect at (10,20) of size 100x50 with factors 0.5 and 1 gives (60,70), the bottom
    /// center.
    /// </summary>
    public override Point GetPanelReferencePoint(Rect panelRect)
    {
        return new Point(
            panelRect.X + (panelRect.Width * HorizontalAnchorFactor),
            panelRect.Y + (panelRect.Height * VerticalAnchorFactor)
        );
    }

    protected override void OnDpiChanged(DpiScale oldDpi, DpiScale newDpi)
    {
        base.OnDpiChanged(oldDpi, newDpi);

        // A non-null FixedSize means the window is currently grown; its size is re-aligned so it
        // stays whole device pixels at the new DPI.
        if (contentHost?.FixedSize != null)
        {
            contentHost.FixedSize = AlignToPixelGrid(contentHost.FixedSize.Value, newDpi.DpiScaleX);
        }
    }

    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        // While in a collapsing/expanding state, block dragging the window,
        // so we don't have to move the animation path with it.
        if (animatingDecorators.Count > 0)
        {
            return;
        }
        base.OnMouseLeftButtonDown(e);
    }

    private void Decorator_Expanding(object sender, RoutedEventArgs e)
    {
        // The decorator is added before UpdateWindowSize so the non-empty set makes an unlocked
        // window grow.
        var decorator = (CollapsibleDecorator)e.OriginalSource;
        expandedDecorators.Add(decorator);
        animatingDecorators.Add(decorator);

        // Read before resizing: if the window is already grown, UpdateWindowSize does nothing, so
        // the content path from the current rect to the full host rect has to be set here;
        // otherwise GrowWindow sets it.
        bool gridLocked = contentHost?.FixedSize != null;

        UpdateWindowSize();

        if (gridLocked)
        {
            // Grid layout must be preserved during window resizing
            contentHost!.SetContentPath(contentHost.ContentRect, new Rect(contentHost.FixedSize!.Value));
        }
    }

    private void Decorator_Expanded(object sender, RoutedEventArgs e)
    {
        animatingDecorators.Remove((CollapsibleDecorator)e.OriginalSource);
    }

    private void Decorator_Collapsing(object sender, RoutedEventArgs e)
    {
        // The decorator stays in the expanded set until Collapsed, so the window keeps its grown
        // size during the animation.
        animatingDecorators.Add((CollapsibleDecorator)e.OriginalSource);

        if (contentHost?.FixedSize != null)
        {
            var start = contentHost.ContentRect;
            // The target has MinContentSize and keeps the anchor still; for example start X 0,
            // width 300, minimum width 100 and factor 0.5 give X 100.
            var end = new Point(
                start.X + (start.Width - MinContentSize.Width) * HorizontalAnchorFactor,
                start.Y + (start.Height - MinContentSize.Height) * VerticalAnchorFactor
            );
            contentHost.SetContentPath(start, new Rect(end, MinContentSize));
        }
    }

    private void Decorator_Collapsed(object sender, RoutedEventArgs e)
    {
        var decorator = (CollapsibleDecorator)e.OriginalSource;
        expandedDecorators.Remove(decorator);
        animatingDecorators.Remove(decorator);
        UpdateWindowSize();
    }

    /// <summary>
    /// Grows only from the unlocked state and shrinks only from the locked one, so repeated calls
    /// in the same state do nothing.
    /// </summary>
    private void UpdateWindowSize()
    {
        // Skip this if not ready and/or shut down.
        if (!sizeLimitsMeasured || PresentationSource.FromVisual(this) is null)
        {
            return;
        }

        bool locked = contentHost.FixedSize != null;
        if (expandedDecorators.Count > 0 && !locked)
        {
            GrowWindow();
        }
        else if (expandedDecorators.Count == 0 && locked)
        {
            ShrinkWindow();
        }
    }

    /// <summary>
    /// Example at scale 1.5 with a 100x50 panel and MaxContentSize 300x200: hostSize stays 300x200,
    /// the panel is 150x75 pixels, the window 450x300 pixels, and with factors 0.5 and 0 the window
    /// starts 150 pixels left of the panel at the same top.
    /// </summary>
    private void GrowWindow()
    {
        var scale = VisualTreeHelper.GetDpi(this).DpiScaleX;

        var hostSize = AlignToPixelGrid(new Size(
            Math.Max(MaxContentSize.Width, PanelRect.Width),
            Math.Max(MaxContentSize.Height, PanelRect.Height)
        ), scale);

        var panelSize = new Size(
            PanelRect.Width * scale,
            PanelRect.Height * scale
        );

        var hostSizeScreen = new Size(
            hostSize.Width * scale,
            hostSize.Height * scale
        );

        var panelRect = new Rect(GetPanelScreenRect().Location, panelSize);
        var windowRect = new Rect(
            panelRect.X - ((hostSizeScreen.Width - panelSize.Width) * HorizontalAnchorFactor),
            panelRect.Y - ((hostSizeScreen.Height - panelSize.Height) * VerticalAnchorFactor),
            hostSizeScreen.Width, hostSizeScreen.Height
        );

        // Move inside monitor
        var monitorBounds = PlacementBoundsProvider?.Invoke(this.GetMonitor());
        if (monitorBounds is not null)
        {
            // The window is pushed inside the monitor first and the panel then kept inside the
            // moved window, so near a screen edge the panel itself shifts.
            windowRect = windowRect.MoveInsideRect(monitorBounds.Value);
            panelRect = panelRect.MoveInsideRect(windowRect);
        }

        // Round outward so that window size rounds up, content offset may round up to the nearest
        // pixel. This is required to make the panel invariant to the window size.
        windowRect.Location = new Point(Math.Round(windowRect.X), Math.Round(windowRect.Y));
        panelRect.Location = new Point(Math.Round(panelRect.X), Math.Round(panelRect.Y));
        // Offset of the panel inside the window in pixels; it tells UpdateWindowSeamlessly where
        // to draw the snapshot.
        var contentOffset = new Point(panelRect.X - windowRect.X, panelRect.Y - windowRect.Y);

        UpdateWindowSeamlessly(
            windowRect.Location,
            contentOffset,
            hostSize,
            () =>
            {
                // Runs after the window is already on screen at its new size: it locks the host
                // and animates the content from the panel's old spot (the pixel offset divided by
                // scale, e.g. 150 px at 1.5 is 100 DIPs) to the full host rectangle.
                contentHost.FixedSize = hostSize;
                contentHost.SetContentPath(
                    new Rect(
                        new Point(contentOffset.X / scale, contentOffset.Y / scale),
                        PanelRect.Size),
                    new Rect(hostSize)
                );
            }
        );
    }

    private void ShrinkWindow()
    {
        // Refreshes PanelRect so the window is shrunk to the collapsed panel size, placed at the
        // panel's screen position with no offset.
        UpdateLayout();
        UpdateWindowSeamlessly(
            GetPanelScreenRect().Location,
            new Point(0, 0),
            PanelRect.Size,
            () =>
            {
                contentHost.FixedSize = null;
            }
        );
    }

    /// <summary>
    /// Updates window size and position seamlessly, meaning without flickering.
    /// Content offset is the reference of the same point with the window size coordinates.
    /// </summary>
    /// <param name="applyLayout">
    /// Changes needed to content layout resulting from window resizing. After it is called
    /// layout must be re-measured.
    /// </param>
    private unsafe void UpdateWindowSeamlessly(
        Point windowPosition,
        Point contentOffset,
        Size hostSize,
        Action applyLayout)
    {
        double scale = VisualTreeHelper.GetDpi(this).DpiScaleX;

        // The window size is rounded up so it covers the whole host, and the panel size is rounded
        // to the nearest pixel.
        int windowWidth = (int)Math.Ceiling(hostSize.Width * scale);
        int windowHeight = (int)Math.Ceiling(hostSize.Height * scale);
        int panelWidth = (int)Math.Round(PanelRect.Width * scale);
        int panelHeight = (int)Math.Round(PanelRect.Height * scale);

        // Clamps the offset so the panel fits inside the bitmap; for example window width 450,
        // panel 150 and offset 320 give 300.
        int panelLeft = Math.Max(0, Math.Min(windowWidth - panelWidth, (int)contentOffset.X));
        int panelTop = Math.Max(0, Math.Min(windowHeight - panelHeight, (int)contentOffset.Y));

        // Four bytes per 32-bit pixel; for example panelTop 10, panelLeft 5 and stride 1800 give a
        // byte offset of 18020.
        int stride = windowWidth * 4;
        int offset = panelTop * stride + panelLeft * 4;

        // The snapshot is taken before any layout change, so it shows the panel as it looks now.
        var contentSource = RenderContent(panelWidth, panelHeight, scale);

        var hwnd = new HWND(new WindowInteropHelper(this).Handle);

        // A fresh structure is built for each message, since a WM_WINDOWPOSCHANGING handler can
        // alter the structure it receives.
        WINDOWPOS CreateWindowPos() => new()
        {
            hwnd = hwnd,
            x = (int)windowPosition.X,
            y = (int)windowPosition.Y,
            cx = windowWidth,
            cy = windowHeight,
            flags = SET_WINDOW_POS_FLAGS.SWP_NOACTIVATE | SET_WINDOW_POS_FLAGS.SWP_NOZORDER
        };

        var bitmapInfo = new BITMAPINFO();
        bitmapInfo.bmiHeader.biSize = (uint)sizeof(BITMAPINFOHEADER);
        bitmapInfo.bmiHeader.biWidth = windowWidth;
        bitmapInfo.bmiHeader.biHeight = -windowHeight; // Top-down
        bitmapInfo.bmiHeader.biPlanes = 1;
        bitmapInfo.bmiHeader.biBitCount = 32;
        bitmapInfo.bmiHeader.biCompression = PInvoke.BI_RGB;

        HBITMAP hBitmap = PInvoke.CreateDIBSection(
            HDC.Null,
            in bitmapInfo,
            DIB_USAGE.DIB_RGB_COLORS,
            out void* pBits,
            HANDLE.Null,
            0);

        if (hBitmap == HBITMAP.Null)
        {
            throw new WinApiException("CreateDIBSection()", new Win32Exception());
        }

        try
        {
            // Copy panel pixels into window bitmap
            contentSource.CopyPixels(new Int32Rect(0, 0, panelWidth, panelHeight),
                (IntPtr)((byte*)pBits + offset), stride * windowHeight - offset, stride);

            var screen = PInvoke.CreateCompatibleDC(HDC.Null);
            if (screen == HDC.Null)
            {
                throw new WinApiException("CreateCompatibleDC()", new Win32Exception());
            }

            try
            {
                // The old object is selected back before DeleteDC, since GDI expects a bitmap to
                // be deselected before it is deleted.
                var oldSelectedObject = PInvoke.SelectObject(screen, hBitmap);
                if (oldSelectedObject == HGDIOBJ.Null)
                {
                    throw new WinApiException("SelectObject()", new Win32Exception());
                }

                try
                {
                    var position = new System.Drawing.Point((int)windowPosition.X, (int)windowPosition.Y);
                    var size = new SIZE { cx = windowWidth, cy = windowHeight };
                    var sourceLocation = new System.Drawing.Point();
                    BLENDFUNCTION blend = new()
                    {
                        BlendOp = PInvoke.AC_SRC_OVER,
                        SourceConstantAlpha = 255,
                        AlphaFormat = PInvoke.AC_SRC_ALPHA
                    };

                    // Moves, resizes and repaints the layered window in one call, so the new
                    // geometry and the old panel image appear together; AC_SRC_ALPHA matches the
                    // premultiplied Pbgra32 pixels.
                    if (!PInvoke.UpdateLayeredWindow(
                            hwnd, HDC.Null, &position, &size, screen, &sourceLocation, default, &blend, UPDATE_LAYERED_WINDOW_FLAGS.ULW_ALPHA))
                    {
                        throw new WinApiException("UpdateLayeredWindow()", new Win32Exception());
                    }
                }
                finally
                {
                    PInvoke.SelectObject(screen, oldSelectedObject);
                }
            }
            finally
            {
                PInvoke.DeleteDC(screen);
            }
        }
        finally
        {
            PInvoke.DeleteObject(hBitmap);
        }

        // Apply layout changes
        var ps = CreateWindowPos();
        // The window has already moved, so these messages only tell WPF the new geometry, with the
        // layout change and a synchronous layout pass in between.
        PInvoke.SendMessage(hwnd, (uint)WINDOW_MESSAGE.WM_WINDOWPOSCHANGING, 0, (nint)(&ps));

        applyLayout();
        UpdateLayout();
        ps = CreateWindowPos();
        PInvoke.SendMessage(hwnd, (uint)WINDOW_MESSAGE.WM_WINDOWPOSCHANGED, 0, (nint)(&ps));

        // Refreshes mouse-over state, since the window moved under the cursor without any mouse
        // input.
        Mouse.Synchronize();
    }

    private BitmapSource RenderContent(int width, int height, double scale)
    {
        // A VisualBrush whose viewbox is the panel area at the content's offset draws only the
        // visible panel, with the window's opacity baked in.
        var content = (Visual)VisualTreeHelper.GetChild(contentHost, 0)!;
        var offset = VisualTreeHelper.GetOffset(content);

        var clip = new Rect(new Point(offset.X, offset.Y), PanelRect.Size);

        var drawingVisual = new DrawingVisual();
        using (var drawingContext = drawingVisual.RenderOpen())
        {
            drawingContext.PushOpacity(Opacity);
            drawingContext.DrawRectangle(
                new VisualBrush(content)
                {
                    ViewboxUnits = BrushMappingMode.Absolute,
                    Viewbox = clip
                },
                null,
                new Rect(PanelRect.Size)
            );
            drawingContext.Pop();
        }

        // Rendering at 96 times the scale makes the given pixel width and height cover the panel's
        // DIP size exactly.
        RenderTargetBitmap source = new RenderTargetBitmap(
            width, height, 96 * scale, 96 * scale, PixelFormats.Pbgra32);
        source.Render(drawingVisual);
        return source;
    }

    private static Size AlignToPixelGrid(Size size, double scale)
    {
        // Rounding to three decimals before the ceiling absorbs floating error, so 100.0004 pixels
        // stays 100 rather than 101; at scale 1.25, 101 DIPs gives 126.25, then 127 pixels, then
        // 101.6 DIPs.
        double Align(double value) =>
            Math.Ceiling(Math.Round(value * scale, 3)) / scale;

        return new Size(Align(size.Width), Align(size.Height));
    }
}
