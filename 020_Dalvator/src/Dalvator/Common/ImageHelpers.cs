/*
 * Reads image sizes and resizes, downscales and saves raster images with GDI+, using WPF's decoder
 * only to read pixel dimensions. DownscaleImage(string) loads a file and passes it to
 * DownscaleImage(Bitmap), which calls ResizeImage only when the image is too large. The result is
 * then written to a new temporary file whose extension comes from the encoder that GetImageEncoder
 * finds. SaveAsJpeg and SaveAsPng write an image to a given path, and JPEG quality is set through
 * an encoder parameter.
 */
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Brush = System.Windows.Media.Brush;
using Color = System.Drawing.Color;
using Image = System.Drawing.Image;
using Pen = System.Windows.Media.Pen;
using Point = System.Windows.Point;

namespace Dalvator.Common
{
    public static class ImageHelpers
    {
        public static System.Drawing.Size GetImageDimensions(string filePath)
        {
            try
            {
                using (var stream = File.OpenRead(filePath))
                {
                    // Only the first frame's pixel size is used; any failure to open or decode the
                    // file yields Size.Empty, which is 0 by 0.
                    var decoder = BitmapDecoder.Create(
                        stream,
                        BitmapCreateOptions.IgnoreColorProfile,
                        BitmapCacheOption.Default);

                    return new System.Drawing.Size(decoder.Frames[0].PixelWidth, decoder.Frames[0].PixelHeight);
                }
            }
            catch
            {
                return System.Drawing.Size.Empty;
            }
        }

        /// <summary>
        /// Returns a new bitmap that the caller must dispose; the source is stretched to exactly
        /// width by height, and the aspect ratio is not kept.
        /// </summary>
        public static System.Drawing.Bitmap ResizeImage(System.Drawing.Image image, int width, int height)
        {
            if (image == null)
            {
                throw new System.ArgumentNullException("image");
            }
            if (width <= 0)
            {
                throw new System.ArgumentOutOfRangeException("width");
            }
            if (height <= 0)
            {
                throw new System.ArgumentOutOfRangeException("height");
            }

            var destRect = new System.Drawing.Rectangle(0, 0, width, height);
            var destImage = new System.Drawing.Bitmap(width, height);

            // Copies the source DPI so the new bitmap keeps the same resolution metadata rather
            // than the default.
            destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

            using (var graphics = System.Drawing.Graphics.FromImage(destImage))
            {
                // SourceCopy overwrites destination pixels instead of blending, so alpha is copied
                // as is rather than composited onto the blank bitmap.
                graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                using (var wrapMode = new System.Drawing.Imaging.ImageAttributes())
                {
                    // TileFlipXY mirrors edge pixels when the bicubic filter samples past the
                    // source border, which avoids dark or transparent fringes along the edges.
                    wrapMode.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
                    graphics.DrawImage(
                        image,
                        destRect,
                        0, 0, image.Width, image.Height,
                        System.Drawing.GraphicsUnit.Pixel,
                        wrapMode);
                }
            }

            return destImage;
        }

        public static System.Drawing.Bitmap DownscaleImage(System.Drawing.Bitmap image, int maxDimension)
        {
            if (image == null)
            {
                throw new System.ArgumentNullException("image");
            }
            if (maxDimension <= 0)
            {
                throw new System.ArgumentOutOfRangeException("maxDimension");
            }

            var maxSize = System.Math.Max(image.Width, image.Height);
            // When neither side exceeds the limit, the same instance is returned, not a copy, so
            // the caller must not treat the result as a separate bitmap to dispose.
            if (maxSize <= maxDimension)
            {
                return image;
            }

            // Example: 4000×3000 with maxDimension 1000 gives ratio 4 and a result of 1000×750;
            // for 5000×2 the ratio is 5, the height 0.4 rounds to 0, and Max raises it to 1.
            var ratio = (double)maxSize / maxDimension;
            var width = System.Math.Max((int)System.Math.Round(image.Width / ratio), 1);
            var height = System.Math.Max((int)System.Math.Round(image.Height / ratio), 1);

            return ResizeImage(image, width, height);
        }

        public static string DownscaleImage(
            string filePath,
            int maxDimension,
            System.Drawing.Imaging.ImageFormat imageFormat,
            int jpegQuality = 100)
        {
            using (var srcImage = new System.Drawing.Bitmap(filePath))
            {
                using (var dstImage = DownscaleImage(srcImage, maxDimension))
                {
                    var imageCodeInfo = GetImageEncoder(imageFormat);
                    // FilenameExtension is a semicolon-separated list of patterns; if it were
                    // "*.JPG;*.JPEG", this would produce ".jpg".
                    var extension = imageCodeInfo.FilenameExtension.Split(';')[0].Replace("*", "").ToLowerInvariant();
                    // The output is a new GUID-named file in the temp folder that nothing here
                    // deletes, so the caller owns it.
                    var outputFilePath = System.IO.Path.GetTempPath() + System.Guid.NewGuid().ToString() + extension;

                    // Only JPEG gets the quality parameter; other formats are saved with the
                    // encoder's defaults, and jpegQuality is ignored for them.
                    if (imageFormat == ImageFormat.Jpeg)
                    {
                        var encoderParams = new System.Drawing.Imaging.EncoderParameters();
                        // The parameterless EncoderParameters holds a single slot, so Param[0] is
                        // its only entry.
                        encoderParams.Param[0] = new System.Drawing.Imaging.EncoderParameter(
                            System.Drawing.Imaging.Encoder.Quality,
                            jpegQuality);
                        using (var fileStream = new System.IO.FileStream(outputFilePath, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                        {
                            dstImage.Save(fileStream, imageCodeInfo, encoderParams);
                        }
                    }
                    else
                    {
                        using (var fileStream = new System.IO.FileStream(outputFilePath, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                        {
                            dstImage.Save(fileStream, imageFormat);
                        }
                    }

                    return outputFilePath;
                }
            }
        }

        private static ImageCodecInfo GetImageEncoder(ImageFormat format)
        {
            var imageEncoders = ImageCodecInfo.GetImageEncoders();
            foreach (var imageEncoder in imageEncoders)
            {
                // Matching is done on the format GUID; a format with no installed encoder ends in
                // InvalidOperationException.
                if (imageEncoder.FormatID == format.Guid)
                {
                    return imageEncoder;
                }
            }

            throw new System.InvalidOperationException(
                string.Format("Image encoder for format {0} not found.", format));
        }

        public static void SaveAsJpeg(this Image image, string path, int quality)
        {
            if (image == null)
            {
                throw new System.ArgumentNullException("image");
            }
            if (path == null)
            {
                throw new System.ArgumentNullException("path");
            }
            if (quality < 0 || quality > 100)
            {
                throw new System.ArgumentOutOfRangeException(
                    "quality", quality, "JPEG quality must be between 0 and 100.");
            }

            var imageCodeInfo = GetImageEncoder(ImageFormat.Jpeg);
            using (var encoderParams = new System.Drawing.Imaging.EncoderParameters())
            {
                encoderParams.Param[0] = new System.Drawing.Imaging.EncoderParameter(
                    System.Drawing.Imaging.Encoder.Quality,
                    quality);

                // FileMode.Create overwrites any existing file at path.
                using (var fileStream = new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    image.Save(fileStream, imageCodeInfo, encoderParams);
                }
            }
        }

        public static void SaveAsPng(this Image image, string path)
        {
            if (image == null)
            {
                throw new System.ArgumentNullException("image");
            }
            if (path == null)
            {
                throw new System.ArgumentNullException("path");
            }

            using (var fileStream = new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                image.Save(fileStream, ImageFormat.Png);
            }
        }
    }
}
