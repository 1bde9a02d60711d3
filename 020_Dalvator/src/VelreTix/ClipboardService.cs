/*
 * Puts text, a raw image or one file path on the clipboard, running each clipboard call through
 * the given dispatcher; null arguments throw before any dispatch.
 */
using System;
using System.Buffers;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Threading;
using AudioVideoCore;
using Common;
using Clipboard = System.Windows.Forms.Clipboard;

namespace VelreTix
{
	public class ClipboardService
	{
		private readonly Dispatcher dispatcher;
		public ClipboardService(Dispatcher dispatcher)
		{
			this.dispatcher = dispatcher;
		}

		public void SetText(string text)
		{
			if (text is null)
				throw new ArgumentNullException(nameof(text));

			dispatcher.InvokeIfRequired(() => Clipboard.SetText(text));
		}

		public unsafe void SetImage(RawImage image)
		{
			if (image is null)
				throw new ArgumentNullException(nameof(image));

			using var pinnedMemory = image.Data[0].Pin();
			// The bitmap wraps the first plane's pinned pixel buffer rather than copying it, so
			// the pin must live as long as the bitmap; the using declarations dispose the bitmap
			// first, then release the pin.
			using var imageBitmap = new Bitmap(image.Format.Width, image.Format.Height, image.Stride[0], PixelFormat.Format32bppRgb, (IntPtr)pinnedMemory.Pointer);

			dispatcher.InvokeIfRequired(() => Clipboard.SetImage(imageBitmap));
		}

		public void SetFile(string path)
		{
			if (path is null)
				throw new ArgumentNullException(nameof(path));

			dispatcher.InvokeIfRequired(() => Clipboard.SetFileDropList(new StringCollection {path}));
		}
	}
}
