/*
 * Paints a translucent yellow disc centred on the visible mouse pointer in a frame. The disc is
 * rendered once into a cached bitmap and reused until the pointer's scale factor changes its
 * diameter; the cache is released on dispose.
 */
using Common;
using AudioVideoCore;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;


namespace MousePointer;

public class MousePointerHighlighter : SafeDisposable, IMouseOverlay
{
	const int HighlightDiameter = 56;

	Bitmap? highlightBitmap = null;


	public void Draw(RawImage image, Point imagePosition, MousePointerInfo mousePointerInfo)
	{
		if (image is null)
			throw new ArgumentNullException(nameof(image));

		if (mousePointerInfo is null)
			throw new ArgumentNullException(nameof(mousePointerInfo));

		lock (this.InternalDisposeLockObject)
		{
			if (this.IsDisposed)
				return;

			if (!mousePointerInfo.IsVisible)
				return;

			// E.g. scale 1.5 gives round(56 × 1.5) = 84 pixels; a different result discards the
			// cached bitmap below.
			var diameter = (int)Math.Round(MousePointerHighlighter.HighlightDiameter * mousePointerInfo.ScaleFactor);

			if ((this.highlightBitmap is not null) && (this.highlightBitmap.Width != diameter))
			{
				this.highlightBitmap.Dispose();
				this.highlightBitmap = null;
			}

			if (this.highlightBitmap is null)
			{
				this.highlightBitmap = new Bitmap(diameter, diameter);
				using (var graphics = Graphics.FromImage(this.highlightBitmap))
				{
					graphics.SmoothingMode = SmoothingMode.HighQuality;
					using var brush = new SolidBrush(Color.FromArgb(0x80, Color.Yellow));
					graphics.FillEllipse(brush, 0, 0, diameter, diameter);
				}
			}

			var position = mousePointerInfo.Position;
			// Converts the screen position to frame coordinates, then shifts by half the bitmap so
			// the disc's centre lands on the pointer position.
			position.Offset(-imagePosition.X, -imagePosition.Y);
			image.DrawImage(this.highlightBitmap, new Point(position.X - (this.highlightBitmap.Width / 2), position.Y - (this.highlightBitmap.Height / 2)));
		}
	}


	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			this.highlightBitmap?.Dispose();
			this.highlightBitmap = null;
		}
	}
}
