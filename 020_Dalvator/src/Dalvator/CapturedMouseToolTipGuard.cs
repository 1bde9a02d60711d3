/*
 * Stops a tool tip from lingering while a combo box holds the mouse capture. It hides the tip when
 * the cursor leaves both the owner and the tip, and shows it again once the cursor has stayed over
 * the owner for the owner's initial show delay. Register creates the timer and installs class
 * handlers: ToolTipOpening records the element that is opening a tip, and Opened pairs that
 * element with the opened ToolTip. If a ComboBox has capture, Opened starts a 50 ms polling timer.
 * All state is static and shared, so only one tool tip is watched at a time, and Register has to
 * run before any tip opens.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Dalvator;

public static class CapturedMouseToolTipGuard
{
	private static readonly TimeSpan TickInterval = TimeSpan.FromMilliseconds(50.0);
	private static DispatcherTimer timer;
	private static FrameworkElement openingOwner;
	private static ToolTip toolTip;
	private static FrameworkElement owner;
	private static int ownerBetweenShowDelay;
	private static long? overOwnerSinceTimestamp;

	[UIThread]
	public static void Register()
	{
		timer = new DispatcherTimer
		{
			Interval = TickInterval,
		};
		timer.Tick += Timer_Tick;

		EventManager.RegisterClassHandler(
			typeof(FrameworkElement),
			ToolTipService.ToolTipOpeningEvent,
			new ToolTipEventHandler(FrameworkElement_ToolTipOpening)
		);
		EventManager.RegisterClassHandler(
			typeof(ToolTip),
			ToolTip.OpenedEvent,
			new RoutedEventHandler(ToolTip_Opened)
		);
	}

	private static void FrameworkElement_ToolTipOpening(object sender, ToolTipEventArgs e)
	{
		openingOwner = e.OriginalSource as FrameworkElement;
	}

	private static void ToolTip_Opened(object sender, RoutedEventArgs e)
	{
		// A newly opened tip replaces any tip still being watched, and the previous owner's delay
		// is restored first.
		if (toolTip != null)
		{
			StopWatching();
		}

		var openedToolTip = (ToolTip)sender;
		var openedOwner = openingOwner;
		openingOwner = null;

		// Clears any Hidden value left from an earlier watch, so a reused tool tip opens visible.
		openedToolTip.ClearValue(UIElement.VisibilityProperty);

		if (Mouse.Captured is not ComboBox)
		{
			// Watching is only needed while a combo box holds the mouse capture
			return;
		}
		if (openedOwner == null)
		{
			return;
		}

		toolTip = openedToolTip;
		owner = openedOwner;
		// Saved so that HideToolTip can set it to zero, and ShowToolTip and StopWatching can put
		// the original value back.
		ownerBetweenShowDelay = ToolTipService.GetBetweenShowDelay(owner);
		if (!IsCursorOver(owner))
		{
			HideToolTip();
		}
		timer.Start();
	}

	private static void Timer_Tick(object sender, EventArgs e)
	{
		if (!toolTip.IsOpen)
		{
			// Tool tip is no longer open for any reason
			StopWatching();
			return;
		}
		var isHighlighted = IsCursorOver(owner);

		if (toolTip.Visibility == Visibility.Visible)
		{
			if (!isHighlighted && !IsCursorOver(toolTip))
			{
				HideToolTip();
			}
			return;
		}

		// While the tool tip is hidden, wait for the cursor to stay over the owner
		if (!isHighlighted)
		{
			overOwnerSinceTimestamp = null;
			return;
		}

		// The first tick over the owner only starts the clock. The tip reappears once the elapsed
		// milliseconds reach the owner's InitialShowDelay; with a 400 ms delay and 50 ms ticks,
		// that is about eight ticks later.
		if (!overOwnerSinceTimestamp.HasValue)
		{
			overOwnerSinceTimestamp = Stopwatch.GetTimestamp();
			return;
		}

		var overOwnerTicks = Stopwatch.GetTimestamp() - overOwnerSinceTimestamp.Value;
		var overOwnerMilliseconds = overOwnerTicks * 1000 / Stopwatch.Frequency;
		var initialShowDelay = ToolTipService.GetInitialShowDelay(owner);
		if (overOwnerMilliseconds >= initialShowDelay)
		{
			ShowToolTip();
		}
	}

	private static void HideToolTip()
	{
		// Hiding leaves IsOpen set, so the timer keeps polling and can show the same tip again.
		toolTip.Visibility = Visibility.Hidden;
		overOwnerSinceTimestamp = null;
		owner.SetCurrentValue(ToolTipService.BetweenShowDelayProperty, 0);
	}

	private static void ShowToolTip()
	{
		toolTip.ClearValue(UIElement.VisibilityProperty);
		owner.SetCurrentValue(ToolTipService.BetweenShowDelayProperty, ownerBetweenShowDelay);
	}

	private static void StopWatching()
	{
		timer.Stop();

		owner.SetCurrentValue(ToolTipService.BetweenShowDelayProperty, ownerBetweenShowDelay);

		toolTip = null;
		owner = null;
	}

	private static bool IsCursorOver(FrameworkElement element)
	{
		var presentationSource = PresentationSource.FromVisual(element);
		if (presentationSource == null)
		{
			// The owner is not attached to any HwndSource
			return false;
		}

		try
		{
			var relativeBounds = new Rect(element.RenderSize);
			return relativeBounds.Contains(element.GetCursorPosition());
		}
		catch (Win32Exception)
		{
			// The owner is detached from a HWND
			return false;
		}
	}
}
