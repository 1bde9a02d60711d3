/*
 * Draws expanding red rings into captured frames at recent mouse presses. A MouseButtonMonitor
 * raises button events. Each press is queued only while the stopwatch runs and only after a Draw
 * call has recorded the frame's screen origin. The queued entry holds the position relative to
 * that origin and an expiry timestamp half a second ahead. Draw drops expired entries from the
 * head of the queue, then paints each remaining ring straight into the frame's pixel memory, sized
 * and faded by how much of its lifetime has passed. Both paths hold InternalDisposeLockObject and
 * return once disposed.
 */
using Common;
using AudioVideoCore;
using Microsoft.Extensions.Logging;
using MouseHook;
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;


namespace MousePointer;

public class MouseClickHighlighter : SafeDisposable, IMouseOverlay
{
	const int HighlightMaxDiameter = 48;
	static readonly TimeSpan HighlightDuration = TimeSpan.FromMilliseconds(500);

	/// <summary>
	/// Null until the first Draw, so presses before any frame has been drawn are ignored.
	/// </summary>
	Point? imagePosition = null;
	readonly StoppableStopwatch stopwatch;
	readonly MouseButtonMonitor mouseButtonMonitor;
	/// <summary>
	/// Every entry gets the same duration and is enqueued in time order, so expiry timestamps rise
	/// along the queue, which lets Draw stop pruning at the first unexpired item.
	/// </summary>
	readonly ConcurrentQueue<ClickHighlight> activeHighlights = new ConcurrentQueue<ClickHighlight>();


	public MouseClickHighlighter(StoppableStopwatch stopwatch, ILoggerFactory loggerFactory)
	{
		this.stopwatch = stopwatch ?? throw new ArgumentNullException(nameof(stopwatch));

		try
		{
			this.mouseButtonMonitor = new MouseButtonMonitor((loggerFactory ?? Microsoft.Extensions.Logging.Abstractions.NullLoggerFactory.Instance).CreateLogger<MouseButtonMonitor>());
			this.mouseButtonMonitor.MouseButtonEvent += this.MouseButtonEvent;
		}
		catch
		{
			// If creating or subscribing the monitor throws, the partly built object is disposed
			// before rethrowing; Dispose(bool) checks the monitor for null for this case.
			this.Dispose();
			throw;
		}
	}


	public unsafe void Draw(RawImage image, Point imagePosition, MousePointerInfo mousePointerInfo)
	{
		if (image is null)
			throw new ArgumentNullException(nameof(image));

		lock (this.InternalDisposeLockObject)
		{
			if (this.IsDisposed)
				return;

			this.imagePosition = imagePosition;

			var now = this.stopwatch.GetTimestamp();

			while (this.activeHighlights.TryPeek(out var item) && (item.ExpirationTimestamp <= now))
				this.activeHighlights.TryDequeue(out _);

			if (!this.activeHighlights.IsEmpty)
			{
				// The Bitmap wraps the pinned frame buffer as 32 bits per pixel with the frame's
				// stride, so drawing writes into the frame itself; the pin must outlive the bitmap
				// and graphics, which the using declarations release in reverse order.
				using var imageMemoryHandle = image.Data[0].Pin();
				using var bitmap = new Bitmap(image.Format.Width, image.Format.Height, image.Stride[0], System.Drawing.Imaging.PixelFormat.Format32bppRgb, (nint)imageMemoryHandle.Pointer);
				using var graphics = Graphics.FromImage(bitmap);
				graphics.SmoothingMode = SmoothingMode.HighQuality;

				var scaleFactor = mousePointerInfo.ScaleFactor;

				foreach (var item in this.activeHighlights)
				{
					var lifetimeRemaining = item.ExpirationTimestamp - now;
					var totalLifetime = (long)(MouseClickHighlighter.HighlightDuration.TotalSeconds * this.stopwatch.Frequency);
					// Progress runs from 0 at the press to 1 at expiry, e.g. 250 ms left of 500
					// gives 0.5 and a diameter of 24 at scale 1.0.
					var lifetimeProgress = MathEx.Clamp((double)(totalLifetime - lifetimeRemaining) / totalLifetime, 0.0, 1.0);
					var diameter = (float)(MouseClickHighlighter.HighlightMaxDiameter * scaleFactor * lifetimeProgress);

					if (diameter < scaleFactor)
						continue;

					// Alpha stays 192 for the first 75% of the lifetime, then falls linearly to 0,
					// e.g. progress 0.875 gives 192 × 0.5 = 96; pen width is 4 scaled pixels.
					using var pen = new Pen(Color.FromArgb(MathEx.Clamp((int)(/*0xC0*/ 192 * (1.0 - ((lifetimeProgress < 0.75) ? 0.0 : (lifetimeProgress - 0.75) * 4.0))), 0, 255), Color.Red), (float)(4 * scaleFactor));
					var rectangle = new RectangleF(item.Position.X - (diameter / 2), item.Position.Y - (diameter / 2), diameter, diameter);
					graphics.DrawEllipse(pen, rectangle);
				}
			}
		}
	}


	void MouseButtonEvent(object? sender, MouseButtonEventArgs e)
	{
		lock (this.InternalDisposeLockObject)
		{
			if (this.IsDisposed)
				return;

			if (!this.imagePosition.HasValue)
				return;

			if ((e.ButtonState == MouseButtonState.Pressed) && this.stopwatch.IsStarted)
			{
				var position = e.Position;
				position.Offset(-this.imagePosition.Value.X, -this.imagePosition.Value.Y);
				// Expiry is in stopwatch ticks: 0.5 s × Frequency, e.g. 5,000,000 ticks past now
				// at a frequency of 10,000,000.
				this.activeHighlights.Enqueue(new ClickHighlight(position, this.stopwatch.GetTimestamp() + (long)(MouseClickHighlighter.HighlightDuration.TotalSeconds * this.stopwatch.Frequency)));
			}
		}
	}


	protected override void Dispose(bool disposing)
	{
		if (disposing && (this.mouseButtonMonitor is not null))
		{
			this.mouseButtonMonitor.MouseButtonEvent -= this.MouseButtonEvent;
			this.mouseButtonMonitor.Dispose();
		}
	}


	class ClickHighlight
	{
		public Point Position { get; }

		public long ExpirationTimestamp { get; }

		public ClickHighlight(Point position, long expirationTimestamp)
		{
			this.Position = position;
			this.ExpirationTimestamp = expirationTimestamp;
		}
	}
}
