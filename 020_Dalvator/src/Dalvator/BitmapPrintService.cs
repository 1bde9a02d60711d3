/*
 * Prints one bitmap as a single fixed page on a named printer. Print checks its arguments, turns a
 * UNC printer path into a server and a queue name, and merges the caller's ticket with the queue's
 * defaults. It then takes the page size, orientation and printable area from that ticket and from
 * the queue's capabilities. The bitmap is fitted to that area and resampled for the chosen DPI. It
 * is then placed on a white FixedPage and sent through an XPS writer. The static helpers share no
 * state, and all sizes are in 1/96-inch units.
 */
using Dalvator.Properties;
using System;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Xps;

namespace Dalvator
{
    public class BitmapPrintService
	{
		/// <summary>
		/// Throws on a null bitmap or ticket and on an empty printer name. The whole job runs
		/// synchronously on the calling thread.
		/// </summary>
		public void Print(BitmapSource bitmapSource, string printerName, PrintTicket printTicket)
		{
			if (bitmapSource == null)
			{
				throw new ArgumentNullException(nameof(bitmapSource));
			}

			if (string.IsNullOrEmpty(printerName))
			{
				throw new ArgumentException("Printer name is required.", nameof(printerName));
			}

			if (printTicket == null)
			{
				throw new ArgumentNullException(nameof(printTicket));
			}

			string? unc = null;
			string localName = printerName;

			// A UNC name parses as an absolute URI whose host is the server and whose path is the
			// queue. For example, \\srv\Office%20Printer gives "\\srv" and "Office Printer". Any
			// other name keeps unc null and is used as the queue name unchanged.
			if (Uri.TryCreate(printerName, UriKind.Absolute, out Uri? uri) && uri.IsUnc)
			{
				unc = @"\\" + uri.Host;
				localName = Uri.UnescapeDataString(uri.AbsolutePath.TrimStart('/'));
			}

			using PrintServer printServer = new PrintServer(unc);
            using PrintQueue printQueue = printServer.GetPrintQueue(localName);
			// Settings in the caller's ticket override the queue's user defaults. If validation
			// yields no ticket, the caller's ticket is used as is.
			System.Printing.ValidationResult merged = printQueue.MergeAndValidatePrintTicket(printQueue.UserPrintTicket, printTicket);
			PrintTicket chosenTicket = merged.ValidatedPrintTicket ?? printTicket;

			PrintCapabilities caps = printQueue.GetPrintCapabilities(chosenTicket);

			Size pageDips = GetPageSizeInDips(chosenTicket, caps);
			// A zero size means neither a media size nor an imageable area was available, so US
			// Letter (816 x 1056) is assumed.
			if (pageDips.Width <= 0 || pageDips.Height <= 0)
			{
				pageDips = new Size(8.5 * 96, 11.0 * 96);
			}

			NormalizePageSizeForOrientation(chosenTicket, ref pageDips);

			Rect imageArea = GetImageableAreaInDips(caps, pageDips);

			// The imageable area is not adjusted for orientation. On a page made landscape above,
			// a portrait-shaped area has its width and height swapped while its origin is kept.
			if (IsLandscape(chosenTicket) && imageArea.Height > imageArea.Width && pageDips.Width > pageDips.Height)
			{
				imageArea = new Rect(imageArea.X, imageArea.Y, imageArea.Height, imageArea.Width);
			}

			bool isBorderless = chosenTicket.PageBorderless.HasValue && chosenTicket.PageBorderless.Value == PageBorderless.Borderless;
			// When the imageable area matches the whole page within half a unit on every edge, the
			// page is treated as borderless and the image may use the full page.
			if (!isBorderless && NearlyEqual(imageArea.X, 0) && NearlyEqual(imageArea.Y, 0) && NearlyEqual(imageArea.Width, pageDips.Width) && NearlyEqual(imageArea.Height, pageDips.Height))
			{
				isBorderless = true;
			}

			Rect target = isBorderless ? new Rect(0, 0, pageDips.Width, pageDips.Height) : imageArea;

			// The fitted rectangle keeps the target's top-left corner, so the image is anchored
			// there and not centered.
			Rect placementOrigin = FitToPage(target, bitmapSource);

			int dpi = ChooseTargetDpi(chosenTicket, caps, fallbackDpi: 300);
			double destWidthInch = placementOrigin.Width / 96.0;
			double destHeightInch = placementOrigin.Height / 96.0;
			// For example, a 720-unit slot is 7.5 inches, which is 2250 pixels at 300 DPI. Each
			// side is at least 1 pixel.
			int targetPxW = Math.Max(1, (int)Math.Round(destWidthInch * dpi));
			int targetPxH = Math.Max(1, (int)Math.Round(destHeightInch * dpi));

			BitmapSource preparedBitmap = PrepareBitmapForPrint(bitmapSource, targetPxW, targetPxH, dpi);

			FixedPage page = BuildFixedPage(pageDips, preparedBitmap, placementOrigin);

			printQueue.CurrentJobSettings.Description = Resources.PrintJobName;
			XpsDocumentWriter writer = PrintQueue.CreateXpsDocumentWriter(printQueue);
			writer.Write(page, chosenTicket);
		}

		/// <summary>
		/// Prefers the ticket's media size. Otherwise it estimates the page as imageable origin
		/// plus extent, which leaves out the right and bottom margins. It returns 0 x 0 when
		/// neither source is available.
		/// </summary>
		private static Size GetPageSizeInDips(PrintTicket ticket, PrintCapabilities? caps)
		{
			if (ticket?.PageMediaSize?.Width != null && ticket.PageMediaSize.Height != null)
			{
				return new Size(ticket.PageMediaSize.Width.Value, ticket.PageMediaSize.Height.Value);
			}

			if (caps?.PageImageableArea != null)
			{
				PageImageableArea ia = caps.PageImageableArea;
				return new Size(ia.OriginWidth + ia.ExtentWidth, ia.OriginHeight + ia.ExtentHeight);
			}

			return new Size(0, 0);
		}

		/// <summary>
		/// A square page counts as landscape. Nothing changes when the ticket has no orientation.
		/// </summary>
		private static void NormalizePageSizeForOrientation(PrintTicket? ticket, ref Size pageSize)
		{
			if (ticket?.PageOrientation == null)
			{
				return;
			}

			bool wantsLandscape = ticket.PageOrientation == PageOrientation.Landscape || ticket.PageOrientation == PageOrientation.ReverseLandscape;
			bool currentIsLandscape = pageSize.Width >= pageSize.Height;

			if (wantsLandscape != currentIsLandscape)
			{
				pageSize = new Size(pageSize.Height, pageSize.Width);
			}
		}

		private static Rect GetImageableAreaInDips(PrintCapabilities caps, Size pageSize)
		{
			if (caps?.PageImageableArea != null)
			{
				PageImageableArea ia = caps.PageImageableArea;
				return new Rect(ia.OriginWidth, ia.OriginHeight, ia.ExtentWidth, ia.ExtentHeight);
			}

			return new Rect(0, 0, pageSize.Width, pageSize.Height);
		}

		private static bool IsLandscape(PrintTicket ticket) =>
			ticket?.PageOrientation == PageOrientation.Landscape ||
			ticket?.PageOrientation == PageOrientation.ReverseLandscape;

		private static bool NearlyEqual(double a, double b, double eps = 0.5) => Math.Abs(a - b) <= eps;

		/// <summary>
		/// Scales the bitmap's physical size (pixels divided by DPI) to the largest rectangle of
		/// the same aspect ratio that fits in target. For example, 2000 x 1000 pixels at 96 DPI
		/// (ratio 2) in a 768 x 960 area (ratio 0.8) is limited by the width and becomes 768 x 384.
		/// </summary>
		private static Rect FitToPage(Rect target, BitmapSource src)
		{
			double imgWIn = src.PixelWidth / src.DpiX;
			double imgHIn = src.PixelHeight / src.DpiY;
			double imgAR = imgWIn / imgHIn;

			double areaWIn = target.Width / 96.0;
			double areaHIn = target.Height / 96.0;
			double areaAR = areaWIn / areaHIn;

			double wIn, hIn;
			if (imgAR >= areaAR)
			{
				// TARGET limites ancho
				wIn = areaWIn;
				hIn = areaWIn / imgAR;
			}
			else
			{
				// TARGET limites alto
				hIn = areaHIn;
				wIn = areaHIn * imgAR;
			}

			double wDips = wIn * 96.0;
			double hDips = hIn * 96.0;

			return new Rect(target.X, target.Y, wDips, hDips);
		}

		/// <summary>
		/// The ticket's qualitative resolution maps to 600, 300 or 150, and any other value maps to
		/// the fallback. Without one, the highest of these values among the printer's offered
		/// resolutions is used if it is at least 150. Numeric resolutions are never consulted.
		/// </summary>
		private static int ChooseTargetDpi(PrintTicket? ticket, PrintCapabilities? caps, int fallbackDpi)
		{
			if (ticket?.PageResolution != null)
			{
				if (ticket.PageResolution.QualitativeResolution != null)
				{
					return ticket.PageResolution.QualitativeResolution switch
					{
						PageQualitativeResolution.High => 600,
						PageQualitativeResolution.Normal => 300,
						PageQualitativeResolution.Draft => 150,
						_ => fallbackDpi
					};
				}
			}

			if (caps?.PageResolutionCapability != null && caps.PageResolutionCapability.Count > 0)
			{
				int best = caps.PageResolutionCapability
					.Select(r => r.QualitativeResolution switch
					{
						PageQualitativeResolution.High => 600,
						PageQualitativeResolution.Normal => 300,
						PageQualitativeResolution.Draft => 150,
						_ => 0
					}).DefaultIfEmpty(0).Max();
				if (best >= 150)
				{
					return best;
				}
			}

			return fallbackDpi;
		}

		/// <summary>
		/// Converts the bitmap to Bgr32 and scales it to exactly the target pixel count. It then
		/// rebuilds a frozen copy tagged with targetDpi, so its physical size equals the slot it
		/// fills.
		/// </summary>
		private static BitmapSource PrepareBitmapForPrint(BitmapSource src, int targetPxW, int targetPxH, int targetDpi)
		{
			BitmapSource source = src;
			if (source.Format != PixelFormats.Bgr32)
			{
				source = new FormatConvertedBitmap(source, PixelFormats.Bgr32, null, 0);
			}

			double scaleX = (double)targetPxW / source.PixelWidth;
			double scaleY = (double)targetPxH / source.PixelHeight;

			TransformedBitmap tb = new TransformedBitmap(source, new ScaleTransform(scaleX, scaleY));
			int stride = targetPxW * 4;
			byte[] pixels = new byte[targetPxH * stride];
			tb.CopyPixels(pixels, stride, 0);

			BitmapSource output = BitmapSource.Create(
				targetPxW, targetPxH,
				targetDpi, targetDpi,
				PixelFormats.Bgr32, null,
				pixels, stride);

			output.Freeze();
			return output;
		}

		/// <summary>
		/// The image is positioned at dest and stretched to fill it. Measure, arrange and
		/// UpdateLayout give the page a laid-out visual tree before it is written.
		/// </summary>
		private static FixedPage BuildFixedPage(Size pageSize, BitmapSource preparedBitmap, Rect dest)
		{
			FixedPage page = new FixedPage
			{
				Width = pageSize.Width,
				Height = pageSize.Height,
				Background = Brushes.White,
				SnapsToDevicePixels = true,
				UseLayoutRounding = true
			};

			Image image = new Image
			{
				Width = dest.Width,
				Height = dest.Height,
				Stretch = Stretch.Fill,
				Source = preparedBitmap,
				SnapsToDevicePixels = true,
				UseLayoutRounding = true
			};
			RenderOptions.SetBitmapScalingMode(image, BitmapScalingMode.HighQuality);

			FixedPage.SetLeft(image, dest.X);
			FixedPage.SetTop(image, dest.Y);
			page.Children.Add(image);

			page.Measure(new Size(page.Width, page.Height));
			page.Arrange(new Rect(new Point(0, 0), new Size(page.Width, page.Height)));
			page.UpdateLayout();

			return page;
		}
	}
}
