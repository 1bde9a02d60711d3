using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace VideoCapture;

using AudioVideoCore;
using Common;
using Microsoft.Extensions.Logging;
using MouseHook;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Dxgi;
using static Windows.Win32.Graphics.Dxgi.DXGI_OUTDUPL_POINTER_SHAPE_TYPE;

/// <summary>
/// Provides captured mouse pointer image.
/// </summary>
public unsafe class MousePointer : BaseDisposable
{
	private const int PointerHighlightDiameter = 56;
	private const int ClickHighlightMaxDiameter = 48;
	private static readonly TimeSpan ClickHighlightDuration = TimeSpan.FromMilliseconds(500);

	private readonly ILogger logger;
	private readonly MonitorInfo monitorInfo;
	private readonly bool showMousePointer;
	private readonly bool highlightMousePointer;
	private readonly bool highlightMouseClicks;
	private readonly Point captureAreaPosition;
	private readonly UnmanagedBuffer shapeRawBuffer = new();
	private readonly UnmanagedBuffer shapeDrawBuffer = new();
	private readonly UnmanagedBuffer shapeXorBuffer = new();
	private readonly ConcurrentQueue<ClickHighlight> activeClickHighlights = new();
	private readonly StoppableStopwatch stopwatch;
	private bool mouseVisible;
	private Point mouseShapePosition;
	private Point mouseTipPosition;
	private RawImage? shapeDrawImage;
	private RawImage? shapeXorImage;
	private Bitmap? pointerHighlightBitmap;
	private readonly MouseHookManager? mouseHookManager;

	/// <summary>
	/// Initializes a new instance of the <see cref="MousePointer"/> class.
	/// </summary>
	/// <param name="monitorName">Name of the monitor which the mouse pointer is located at.</param>
	/// <param name="showMousePointer">Indicates whether to show mouse pointer in captured image.</param>
	/// <param name="highlightMousePointer">Indicates whether to highlight mouse pointer in captured image.</param>
	/// <param name="highlightMouseClicks">Indicates whether to highlight mouse clicks in captured image.</param>
	/// <param name="captureAreaPosition">The location of the monitor's top-left corner, relative to the bottom-left corner of the capture area.</param>
	/// <param name="stopwatch">High-resolution stopwatch.</param>
	/// <param name="loggerFactory">Logger factory.</param>
	public MousePointer(
		string monitorName,
		bool showMousePointer,
		bool highlightMousePointer,
		bool highlightMouseClicks,
		Point captureAreaPosition,
		StoppableStopwatch stopwatch,
		ILoggerFactory loggerFactory)
	{
		logger = loggerFactory.CreateLogger<MousePointer>();
		monitorInfo = new(monitorName);
		this.showMousePointer = showMousePointer;
		this.highlightMousePointer = highlightMousePointer;
		this.highlightMouseClicks = highlightMouseClicks;
		this.captureAreaPosition = captureAreaPosition;
		this.stopwatch = stopwatch;

		if (highlightMouseClicks)
		{
			mouseHookManager = new(loggerFactory.CreateLogger<MouseHookManager>());
			mouseHookManager.MouseButtonEvent += MouseButtonEvent;
		}
	}

	/// <summary>
	/// Updates mouse pointer position and shape.
	/// </summary>
	/// <param name="outputDuplication"><see cref="IDXGIOutputDuplication"/> object.</param>
	/// <param name="frameInfo">Frame info.</param>
	internal void UpdatePositionAndShape(
		ComPtr<IDXGIOutputDuplication> outputDuplication,
		in DXGI_OUTDUPL_FRAME_INFO frameInfo)
	{
		if (outputDuplication.Ptr == null)
		{
			throw new ArgumentNullException(nameof(outputDuplication));
		}

		// A zero LastMouseUpdateTime means neither position nor shape changed, so the earlier
		// state still holds for drawing.
		if (frameInfo.LastMouseUpdateTime == 0)
		{
			// No mouse position update
			return;
		}

		// Position goes first because visibility is set there, while the shape is kept even when
		// the pointer is hidden.
		UpdatePosition(in frameInfo);
		UpdateShape(outputDuplication, in frameInfo);
	}

	/// <summary>
	/// Draws the mouse pointer over the specified captured image.
	/// </summary>
	/// <param name="image">A <see cref="RawImage"/> to draw upon.</param>
	internal void Draw(RawImage image)
	{
		// Click rings are skipped while the pointer is hidden, even if clicks were queued.
		if (!mouseVisible)
		{
			return;
		}

		if (highlightMousePointer)
		{
			DrawPointerHighlight(image);
		}

		if (highlightMouseClicks)
		{
			DrawClickHighlights(image);
		}

		if (showMousePointer)
		{
			if (shapeDrawImage != null)
			{
				// Opaque pixels are drawn before XOR so that the inverted pixels apply to the
				// frame with the halo and rings already in place.
				image.DrawImage(shapeDrawImage, mouseShapePosition);
			}

			if (shapeXorImage != null)
			{
				image.XorImage(shapeXorImage, mouseShapePosition);
			}
		}
	}

	/// <summary>
	/// Raised by the mouse hook, which may be on another thread; that is why clicks go through a
	/// concurrent queue.
	/// </summary>
	private void MouseButtonEvent(object? sender, MouseButtonEventArgs e)
	{
		if (e.ButtonState != MouseButtonState.Pressed)
		{
			return;
		}

		var position = e.Position;

		// Position relative to the top-left corner of the monitor
		var monitorRect = monitorInfo.GetRectangle();
		position.Offset(-monitorRect.X, -monitorRect.Y);

		// Position relative to the top-left corner of the captured image
		position.Offset(-captureAreaPosition.X, -captureAreaPosition.Y);

		// The expiry is kept in stopwatch ticks; with a 10 MHz frequency, 0.5 s adds 5,000,000
		// ticks.
		activeClickHighlights.Enqueue(new(position,
			expirationTimestamp: stopwatch.GetTimestamp() + (long)(ClickHighlightDuration.TotalSeconds * stopwatch.Frequency)));
	}

	private void UpdatePosition(in DXGI_OUTDUPL_FRAME_INFO frameInfo)
	{
		mouseVisible = frameInfo.PointerPosition.Visible;
		if (!mouseVisible)
		{
			return;
		}

		mouseShapePosition = frameInfo.PointerPosition.Position;

		// Position relative to the top-left corner of the captured image
		mouseShapePosition.Offset(-captureAreaPosition.X, -captureAreaPosition.Y);

		// The DXGI position is the shape's top-left corner, not the hotspot, so the tip comes from
		// GetCursorPos, which gives virtual-screen coordinates.
		if (!PInvoke.GetCursorPos(out mouseTipPosition))
		{
			throw new WinApiException("GetCursorPos()", new Win32Exception());
		}

		// Position relative to the top-left corner of the monitor
		var monitorRect = monitorInfo.GetRectangle();
		mouseTipPosition.Offset(-monitorRect.X, -monitorRect.Y);

		// Position relative to the top-left corner of the captured image
		mouseTipPosition.Offset(-captureAreaPosition.X, -captureAreaPosition.Y);

		if (logger.IsEnabled(LogLevel.Debug))
		{
			logger.LogDebug("Mouse position updated: ShapeX={shapeX}, ShapeY={shapeY}, TipX={tipX}, TipY={tipY}",
				mouseShapePosition.X, mouseShapePosition.Y, mouseTipPosition.X, mouseTipPosition.Y);
		}
	}

	private void UpdateShape(
		ComPtr<IDXGIOutputDuplication> outputDuplication,
		in DXGI_OUTDUPL_FRAME_INFO frameInfo)
	{
		// A zero buffer size means the shape is unchanged and the last converted images are
		// reused.
		if (frameInfo.PointerShapeBufferSize == 0)
		{
			// No mouse pointer shape update
			return;
		}

		// Enlarge mouse pointer shape buffer to receive new shape.
		shapeRawBuffer.Enlarge((int)frameInfo.PointerShapeBufferSize);

		// Get new mouse pointer shape.
		outputDuplication.Ptr->GetFramePointerShape((uint)shapeRawBuffer.Size, shapeRawBuffer.Ptr, out var requiredSize,
			out var shapeInfo).ThrowOnFailure("outputDuplication.GetFramePointerShape()");

		var shapeType = (DXGI_OUTDUPL_POINTER_SHAPE_TYPE)shapeInfo.Type;
		switch (shapeType)
		{
			case DXGI_OUTDUPL_POINTER_SHAPE_TYPE_MONOCHROME:
				ProcessShapeTypeMonochrome((int)shapeInfo.Width, (int)shapeInfo.Height, (int)shapeInfo.Pitch);
				break;
			case DXGI_OUTDUPL_POINTER_SHAPE_TYPE_COLOR:
				ProcessShapeTypeColor((int)shapeInfo.Width, (int)shapeInfo.Height, (int)shapeInfo.Pitch);
				break;
			case DXGI_OUTDUPL_POINTER_SHAPE_TYPE_MASKED_COLOR:
				ProcessShapeTypeMaskedColor((int)shapeInfo.Width, (int)shapeInfo.Height, (int)shapeInfo.Pitch);
				break;
			default:
				throw new InvalidOperationException($"Unknown pointer shape type: {shapeType}.");
		}

		if (logger.IsEnabled(LogLevel.Debug))
		{
			logger.LogDebug("Mouse shape updated: BufferSize={bufferSize}, Width={width}, Height={height}, Stride={stride}, Type={type}",
				requiredSize, shapeInfo.Width, shapeInfo.Height, shapeInfo.Pitch, shapeType);
		}
	}

	private void ProcessShapeTypeMonochrome(int width, int height, int stride)
	{
		// DXGI reports a monochrome shape's height as both masks stacked, so only half of it is
		// image rows; a 32x64 shape gives 32 rows.
		height /= 2;

		// Output rows are packed 32-bit pixels with no padding, so the output stride can differ
		// from the 1 bpp source stride.
		var drawStride = width * sizeof(uint);
		var imageSize = height * drawStride;
		shapeDrawBuffer.Enlarge(imageSize);
		shapeXorBuffer.Enlarge(imageSize);

		// A monochrome mouse shape is a 1 bpp AND mask followed by a 1 bpp XOR mask.
		// Each output pixel takes a bit from each mask: AND 1 + XOR 0 = transparent,
		// AND 0 + XOR 0 = black, AND 0 + XOR 1 = white, AND 1 + XOR 1 = inverted
		// (XOR-drawn, so that the screen pixels underneath invert).
		var pSrcAnd = (byte*)shapeRawBuffer.Ptr;
		// The XOR mask starts right after the AND mask's rows, which is height * stride bytes in
		// after the halving.
		var pSrcXor = (byte*)shapeRawBuffer.Ptr + height * stride;
		var pDrcDraw = (uint*)shapeDrawBuffer.Ptr;
		var pDrcXor = (uint*)shapeXorBuffer.Ptr;
		for (var y = 0; y < height; y++)
		{
			for (var x = 0; x < width; x++)
			{
				// Each source row packs 8 pixels per byte, most significant bit first, so x = 10
				// reads byte 1 at shift 5.
				var byteIndex = x >> 3;
				var bitShift = 7 - (x & 7);
				int b1 = (pSrcAnd[byteIndex] >> bitShift) & 1;
				int b2 = (pSrcXor[byteIndex] >> bitShift) & 1;
				if ((b1 == 0) && (b2 == 0))
				{
					pDrcDraw[x] = 0xff000000; // black
					pDrcXor[x] = 0x00000000;
				}
				else if ((b1 != 0) && (b2 == 0))
				{
					pDrcDraw[x] = 0x00000000; // transparent
					pDrcXor[x] = 0x00000000;
				}
				else if ((b1 == 0) && (b2 != 0))
				{
					pDrcDraw[x] = 0xffffffff; // white
					pDrcXor[x] = 0x00000000;
				}
				else if ((b1 != 0) && (b2 != 0))
				{
					pDrcDraw[x] = 0x00000000; // transparent
					// The alpha byte is left zero so that XorImage flips only the color channels
					// of the screen pixels below.
					pDrcXor[x] = 0x00ffffff;
				}
			}

			pSrcAnd += stride;
			pSrcXor += stride;
			pDrcDraw = (uint*)((byte*)pDrcDraw + drawStride);
			pDrcXor = (uint*)((byte*)pDrcXor + drawStride);
		}

		shapeDrawImage = new(new(new Size(width, height), PixelFormat.Format32bppRgb), shapeDrawBuffer.Ptr, drawStride);
		shapeXorImage = new(new(new Size(width, height), PixelFormat.Format32bppRgb), shapeXorBuffer.Ptr, drawStride);
	}

	private void ProcessShapeTypeColor(int width, int height, int stride)
	{
		var imageSize = height * stride;
		shapeDrawBuffer.Enlarge(imageSize);

		// Only the first height * stride bytes of the shape buffer hold shape data; the
		// destination size is passed as the upper bound.
		Buffer.MemoryCopy(shapeRawBuffer.Ptr, shapeDrawBuffer.Ptr, shapeDrawBuffer.Size, imageSize);

		shapeDrawImage = new(new(new Size(width, height), PixelFormat.Format32bppRgb), shapeDrawBuffer.Ptr, stride);
		// A color shape has no XOR part, so any XOR image left over from an earlier shape must be
		// dropped.
		shapeXorImage = null;
	}

	private void ProcessShapeTypeMaskedColor(int width, int height, int stride)
	{
		var imageSize = height * stride;
		shapeDrawBuffer.Enlarge(imageSize);
		shapeXorBuffer.Enlarge(imageSize);

		var pSrc = (uint*)shapeRawBuffer.Ptr;
		var pDrcDraw = (uint*)shapeDrawBuffer.Ptr;
		var pDrcXor = (uint*)shapeXorBuffer.Ptr;
		for (var y = 0; y < height; y++)
		{
			for (var x = 0; x < width; x++)
			{
				var color = pSrc[x];
				// In a masked-color shape a nonzero alpha byte marks an XOR pixel and a zero alpha
				// byte marks an opaque pixel.
				if ((color & 0xff000000) != 0)
				{
					// XOR mask
					pDrcDraw[x] = 0x00000000;
					pDrcXor[x] = color & 0x00ffffff;
				}
				else
				{
					// Opaque pixels have alpha 0 in the source, so full alpha is forced here for
					// DrawImage to treat them as solid.
					pDrcDraw[x] = color | 0xff000000;
					pDrcXor[x] = 0x00000000;
				}
			}

			pSrc = (uint*)((byte*)pSrc + stride);
			pDrcDraw = (uint*)((byte*)pDrcDraw + stride);
			pDrcXor = (uint*)((byte*)pDrcXor + stride);
		}

		shapeDrawImage = new(new(new Size(width, height), PixelFormat.Format32bppRgb), shapeDrawBuffer.Ptr, stride);
		shapeXorImage = new(new(new Size(width, height), PixelFormat.Format32bppRgb), shapeXorBuffer.Ptr, stride);
	}

	private void DrawPointerHighlight(RawImage image)
	{
		var scaleFactor = monitorInfo.GetScaleFactor();

		// The halo scales with the monitor's DPI; at 150% a 56 px diameter becomes 84 px.
		var diameter = (int)Math.Round(PointerHighlightDiameter * scaleFactor);
		// The cached halo is rebuilt only when the scaled diameter changes.
		if ((pointerHighlightBitmap != null) && (pointerHighlightBitmap.Width != diameter))
		{
			pointerHighlightBitmap.Dispose();
			pointerHighlightBitmap = null;
		}

		if (pointerHighlightBitmap == null)
		{
			pointerHighlightBitmap = new(diameter, diameter);
			using var graphics = Graphics.FromImage(pointerHighlightBitmap);
			graphics.SmoothingMode = SmoothingMode.HighQuality;
			using var brash = new SolidBrush(Color.FromArgb(128, Color.Yellow));
			graphics.FillEllipse(brash, 0, 0, diameter, diameter);
		}

		var drawPosition = new Point(
			mouseTipPosition.X - (pointerHighlightBitmap.Width / 2),
			mouseTipPosition.Y - (pointerHighlightBitmap.Height / 2));
		image.DrawImage(pointerHighlightBitmap, drawPosition);
	}

	private void DrawClickHighlights(RawImage image)
	{
		var now = stopwatch.GetTimestamp();
		// Clicks are queued in time order with the same lifetime, so expired ones are always at
		// the head.
		while (activeClickHighlights.TryPeek(out var clickHighlight) && (clickHighlight.ExpirationTimestamp <= now))
		{
			// Remove the click highlight, because it's not relevant anymore
			activeClickHighlights.TryDequeue(out _);
		}

		if (activeClickHighlights.Count <= 0)
		{
			// No click highlight to be drawn
			return;
		}

		// GDI+ draws straight into the pinned frame memory, so the rings become part of the
		// captured pixels.
		using var syncData = image.Data[0].Pin();
		using var bitmap = new Bitmap(image.Format.Width, image.Format.Height,
			image.Stride[0], System.Drawing.Imaging.PixelFormat.Format32bppRgb, (IntPtr)syncData.Pointer);
		using var graphics = Graphics.FromImage(bitmap);
		graphics.SmoothingMode = SmoothingMode.HighQuality;

		// Red circle outer diameter
		var outerDiameter = 48D;

		var scaleFactor = monitorInfo.GetScaleFactor();

		var clickHighlightDuration = (long)(ClickHighlightDuration.TotalSeconds * stopwatch.Frequency);
		foreach (var clickHighlight in activeClickHighlights)
		{
			var timeToLive = clickHighlight.ExpirationTimestamp - now;
			// Progress goes from 0 at the click to 1 at expiry; halfway through, a 48 px ring at
			// scale 1 has a 24 px diameter.
			var progress = MathEx.Clamp((double)(clickHighlightDuration - timeToLive) / clickHighlightDuration, 0, 1);

			// The outer diameter linear animation in time domain
			var outerDiameterF = (float)(outerDiameter * scaleFactor * progress);
			// Rings smaller than about one scaled pixel are skipped to avoid degenerate ellipses
			// early in the animation.
			if (outerDiameterF < scaleFactor)
			{
				// The circle is too small, skip drawing it
				continue;
			}

			// The red transparency linear animation in time domain
			var transparency = (progress < 0.75) ? 0 : ((progress - 0.75) * 4);
			var redColor = Color.FromArgb(MathEx.Clamp((int)(192 * (1 - transparency)), 0, 255), Color.Red);

			// The circle border width
			var borderWidth = (float)(4 * scaleFactor);

			using var outerPen = new Pen(redColor, borderWidth);
			var rectangle = new RectangleF(
				clickHighlight.Position.X - (outerDiameterF / 2),
				clickHighlight.Position.Y - (outerDiameterF / 2),
				outerDiameterF, outerDiameterF);
			graphics.DrawEllipse(outerPen, rectangle);
		}
	}

	/// <summary>
	/// Releases the unmanaged resources used by the <see cref="MousePointer"/>
	/// and optionally releases the managed resources.
	/// </summary>
	/// <param name="disposing">
	/// <b>true</b> to release both managed and unmanaged resources; false to release only unmanaged resources.
	/// </param>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			if (mouseHookManager != null)
			{
				mouseHookManager.MouseButtonEvent -= MouseButtonEvent;
				mouseHookManager.Dispose();
			}

			pointerHighlightBitmap?.Dispose();
			shapeRawBuffer.Dispose();
			shapeDrawBuffer.Dispose();
			shapeXorBuffer.Dispose();

			// Drawing the mouse pointer is not needed anymore.
			shapeDrawImage = null;
			shapeXorImage = null;
		}
	}

	private class ClickHighlight
	{
		public Point Position { get; }

		public long ExpirationTimestamp { get; }

		public ClickHighlight(Point position, long expirationTimestamp)
		{
			Position = position;
			ExpirationTimestamp = expirationTimestamp;
		}
	}
}
