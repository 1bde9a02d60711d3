using Common;
using AudioVideoCore;
using Microsoft.Extensions.Logging;
using System;
using System.Drawing;


namespace MousePointer;

public class MousePointerRenderer : SafeDisposable, IMouseOverlay
{
	readonly ILogger logger;


	public MousePointerRenderer(ILogger<MousePointerRenderer> logger)
	{
		this.logger = (ILogger?)logger ?? Microsoft.Extensions.Logging.Abstractions.NullLogger.Instance;
	}


	public unsafe void Draw(RawImage image, Point imagePosition, MousePointerInfo mousePointerInfo)
	{
		if (image is null)
			throw new ArgumentNullException(nameof(image));

		if (mousePointerInfo is null)
			throw new ArgumentNullException(nameof(mousePointerInfo));

		lock (this.InternalDisposeLockObject)
		{
			if (this.IsDisposed)
				return;

			if (!mousePointerInfo.IsVisible || mousePointerInfo.CopiedCursorHandle.IsNull)
				return;

			// The cursor is drawn at ScaledSize, so its hotspot is scaled from the cursor's own size.
			var size = mousePointerInfo.ScaledSize;
			var hotspotScale = (mousePointerInfo.OriginalSize.Width > 0) ? (double)size / mousePointerInfo.OriginalSize.Width : mousePointerInfo.ScaleFactor;
			var position = mousePointerInfo.Position;
			position.Offset(-imagePosition.X - (int)Math.Round(mousePointerInfo.Hotspot.X * hotspotScale), -imagePosition.Y - (int)Math.Round(mousePointerInfo.Hotspot.Y * hotspotScale));

			using var imageMemoryHandle = image.Data[0].Pin();
			using var bitmap = new Bitmap(image.Format.Width, image.Format.Height, image.Stride[0], System.Drawing.Imaging.PixelFormat.Format32bppRgb, (nint)imageMemoryHandle.Pointer);
			using var graphics = Graphics.FromImage(bitmap);
			using var icon = Icon.FromHandle(mousePointerInfo.CopiedCursorHandle);
			graphics.DrawIcon(icon, new Rectangle(position.X, position.Y, size, size));

			if (this.logger.IsEnabled(LogLevel.Trace))
				this.logger.LogTrace("Mouse Pointer: drawn at {position}, size {size}", position, size);
		}
	}
}
