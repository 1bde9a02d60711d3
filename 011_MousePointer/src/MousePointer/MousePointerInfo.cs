/*
 * Captures a snapshot of the mouse cursor at construction: its visibility, screen position,
 * handle, resource id, hotspot, native bitmap size and a private copy of the cursor. It also
 * derives a scale factor from the monitor under the pointer. TryFillCursorInfo queries Win32 up to
 * three times. It retries when icon details or the copy fail, and gives up at once if
 * GetCursorInfo fails. On failure the object reports not visible and ScaleFactor stays 0. The
 * copied cursor handle belongs to this object and is destroyed on dispose.
 */
using Common;
using Microsoft.Extensions.Logging;
using System;
using System.ComponentModel;
using System.Drawing;
using Windows.Win32;
using Windows.Win32.Graphics.Gdi;
using Windows.Win32.UI.WindowsAndMessaging;


namespace MousePointer;

public class MousePointerInfo : BaseDisposable
{
	readonly ILogger logger;

	public bool IsVisible { get; private set; }

	public Point Position { get; private set; }

	internal HCURSOR OriginalCursorHandle { get; private set; }

	internal HCURSOR CopiedCursorHandle { get; private set; }

	public ushort ResId { get; private set; }

	public Size OriginalSize { get; private set; }

	public Point Hotspot { get; private set; }

	public int ScaledSize { get; }

	public double ScaleFactor { get; }


	public MousePointerInfo(ILogger<MousePointerInfo>? logger)
	{
		this.logger = logger ?? (ILogger)Microsoft.Extensions.Logging.Abstractions.NullLogger.Instance;

		if (!this.TryFillCursorInfo())
			return;

		// Figure out the scale factor.  See https://learn.microsoft.com/en-us/windows/win32/hidpi/high-dpi-best-practices
		// However, scaled cursor size doesn't always perfectly align with picture size.  For example, picture size would be 78,
		// when scale factor was 1.5. So bump the scaled cursor size to align more closely.  We always need 5-bits of zero at
		// the end, for 32, starting at a scale of 2.0.  We need 4-bits of zero at the end, for 16, below that.

		try
		{
			unsafe
			{
				// MONITOR_DEFAULTTONEAREST yields a monitor even when the pointer lies off every
				// screen.
				var scaleFactor = new MonitorInfo(PInvoke.MonitorFromPoint(this.Position, MONITOR_FROM_FLAGS.MONITOR_DEFAULTTONEAREST)).GetScaleFactor();
				var cursorSize = (int)Math.Round(32 * scaleFactor);
				// Worked values: scale 1.25 gives 40, masked to 32, so ScaleFactor 1.0; scale 1.5
				// gives 48, kept, so 1.5; scale 2.5 gives 80, masked to 64, so 2.0.
				this.ScaledSize = (cursorSize < 64) ? (cursorSize & ~15) : (cursorSize & ~31);
				this.ScaleFactor = this.ScaledSize / 32.0;
			}
		}
		catch
		{
			// Releases any cursor copy made by TryFillCursorInfo before the exception propagates.
			this.Dispose();
			throw;
		}
	}


	private unsafe bool TryFillCursorInfo()
	{
		for (int tryCount = 1; tryCount <= 3; tryCount++)
		{
			var cursorInfo = new CURSORINFO { cbSize = (uint)sizeof(CURSORINFO) };

			if (!PInvoke.GetCursorInfo(ref cursorInfo))
			{
				if (this.logger.IsEnabled(LogLevel.Debug))
					this.logger.LogDebug("Mouse Pointer: Try {try} of 3: GetCursorInfo: {error}", tryCount, new Win32Exception().Message);

				this.IsVisible = false;
				return false;
			}

			// Visible only when the flags equal CURSOR_SHOWING exactly.
			this.IsVisible = cursorInfo.flags == CURSORINFO_FLAGS.CURSOR_SHOWING;
			this.Position = cursorInfo.ptScreenPos;
			this.OriginalCursorHandle = cursorInfo.hCursor;

			var iconInfo = new ICONINFOEXW { cbSize = (uint)sizeof(ICONINFOEXW) };

			if (!PInvoke.GetIconInfoEx((HICON)cursorInfo.hCursor, &iconInfo))
			{
				if (this.logger.IsEnabled(LogLevel.Debug))
					this.logger.LogDebug("Mouse Pointer: Try {try} of 3: GetIconInfoEx: {error}", tryCount, new Win32Exception().Message);

				continue;
			}

			this.ResId = iconInfo.wResID;
			this.Hotspot = new Point((int)iconInfo.xHotspot, (int)iconInfo.yHotspot);

			// A monochrome cursor has no colour bitmap; its mask stacks the AND and XOR halves,
			// which is why the height is halved below.
			var isMonochrome = iconInfo.hbmColor.IsNull;

			try
			{
				var hbm = isMonochrome ? iconInfo.hbmMask : iconInfo.hbmColor;

				if (!hbm.IsNull)
				{
					var bitmap = default(BITMAP);

					if (PInvoke.GetObject(new HGDIOBJ(hbm.Value), sizeof(BITMAP), &bitmap) is not 0)
					{
						var width = bitmap.bmWidth;
						// Abs because a negative height marks a top-down bitmap.
						var height = Math.Abs(bitmap.bmHeight);

						if (isMonochrome)
							height /= 2;

						this.OriginalSize = new Size(width, height);
					}
				}
			}
			finally
			{
				// GetIconInfoEx hands back bitmaps the caller must delete; doing it in finally
				// frees them on every path, including before a retry.
				if (!iconInfo.hbmMask.IsNull)
					PInvoke.DeleteObject((HGDIOBJ)iconInfo.hbmMask);

				if (!iconInfo.hbmColor.IsNull)
					PInvoke.DeleteObject((HGDIOBJ)iconInfo.hbmColor);
			}

			// A failed copy retries the whole query, so position and visibility are read again on
			// the next try.
			this.CopiedCursorHandle = new HCURSOR(PInvoke.CopyIcon((HICON)cursorInfo.hCursor).Value);

			if (this.CopiedCursorHandle.IsNull)
			{
				if (this.logger.IsEnabled(LogLevel.Debug))
					this.logger.LogDebug("Mouse Pointer: Try {try} of 3: CopyIcon: {error}", tryCount, new Win32Exception().Message);

				continue;
			}

			if (this.logger.IsEnabled(LogLevel.Debug))
				this.logger.LogDebug("Mouse Pointer: IsVisible={isVisible}, Position={position}, Handle={handle}, Size={width}x{height}, Hotspot={hotspot}, IsMonochrome={isMonochrome}, ResId={resId}, ModName=\"{modName}\", ResName=\"{resName}\"", this.IsVisible, this.Position, string.Format("0x{0:X}", (ulong)this.OriginalCursorHandle.Value), this.OriginalSize.Width, this.OriginalSize.Height, new Point((int)iconInfo.xHotspot, (int)iconInfo.yHotspot), isMonochrome, this.ResId, new string(iconInfo.szModName), new string(iconInfo.szResName));

			return true;
		}

		this.IsVisible = false;
		return false;
	}


	protected override void Dispose(bool disposing)
	{
		// Only the copy is destroyed; the original handle from GetCursorInfo is not owned here.
		if (!this.CopiedCursorHandle.IsNull)
			PInvoke.DestroyIcon((HICON)this.CopiedCursorHandle);
	}
}
