/*
 * Image utilities that read an image's pixel size, resize a bitmap with high-quality settings, and
 * shrink an image so its longer side fits a limit. The file-based DownscaleImage loads the file
 * and shrinks it through the bitmap overload, which calls ResizeImage. It then saves the result
 * under a random name in the temp folder and returns that path.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;


namespace VelreTix.Common
{
    public static class ImageHelpers
    {
        /// <summary>
        /// Uses the first frame's pixel size. Any failure, such as a missing or undecodable file,
        /// returns Size.Empty (0 x 0) instead of throwing.
        /// </summary>
        public static Size GetImageDimensions(string filePath)
        {
            try
            {
                using (FileStream stream = File.OpenRead(filePath))
                {
                    BitmapDecoder decoder = BitmapDecoder.Create(
                        stream,
                        BitmapCreateOptions.IgnoreColorProfile,
                        BitmapCacheOption.Default);

                    return new Size(decoder.Frames[0].PixelWidth, decoder.Frames[0].PixelHeight);
                }
            }
            catch
            {
                return Size.Empty;
            }
        }

        /// <summary>
        /// Изменение размера изображения.
        /// </summary>
        /// <param name="image">Исходное изображение.</param>
        /// <param name="width">Ширина.</param>
        /// <param name="height">Высота.</param>
        /// <returns>Обновленное изображение.</returns>
        public static Bitmap ResizeImage(Image image, int width, int height)
        {
            if (image == null)
            {
                throw new ArgumentNullException(nameof(image));
            }

            if (width <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(width));
            }

            if (height <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(height));
            }

            // Stretches the whole source onto a new bitmap of exactly width x height, ignoring
            // aspect ratio; the caller owns and must dispose the result.
            var destRect = new Rectangle(0, 0, width, height);
            var destImage = new Bitmap(width, height);

            destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

            using (var graphics = Graphics.FromImage(destImage))
            {
                // SourceCopy overwrites destination pixels instead of blending, so source
                // transparency is copied as is.
                graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                using (var wrapMode = new ImageAttributes())
                {
                    // Mirroring the source past its edges stops bicubic sampling at the borders
                    // from blending in pixels from outside the image.
                    wrapMode.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
                    graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, wrapMode);
                }
            }

            return destImage;
        }

        /// <summary>
        /// Уменьшения изображения до указанного размера.
        /// </summary>
        /// <param name="image">Исходное изображение.</param>
        /// <param name="maxDimension">Максимальный размер.</param>
        /// <returns>Обновленное изображение.</returns>
        public static Bitmap DownscaleImage(Bitmap image, int maxDimension)
        {
            if (image == null)
            {
                throw new ArgumentNullException(nameof(image));
            }

            if (maxDimension <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(maxDimension));
            }

            int sourceMaxDimension = Math.Max(image.Width, image.Height);
            // Images already within the limit are returned as the same instance, not a copy.
            if (sourceMaxDimension <= maxDimension)
            {
                return image;
            }

            // Both sides are divided by one factor to keep the aspect ratio: 4000 x 3000 with a
            // limit of 1000 gives a scale of 4 and a size of 1000 x 750.
            double scale = (double)sourceMaxDimension / maxDimension;

            // Math.Max keeps each side at least 1 pixel: 10000 x 2 with a limit of 100 gives a
            // height of round(0.02) = 0, which is raised to 1.
            int width = (int)Math.Max(Math.Round(image.Width / scale), 1);
            int height = (int)Math.Max(Math.Round(image.Height / scale), 1);

            return ResizeImage(image, width, height);
        }

        /// <summary>
        /// Writes the downscaled image to a new temp file and returns its path; jpegQuality only
        /// affects JPEG output.
        /// </summary>
        public static string DownscaleImage(string filePath, int maxDimension, ImageFormat imageFormat, int jpegQuality = 100)
        {
            using (Bitmap image = new Bitmap(filePath))
            {
                using (Bitmap newImage = DownscaleImage(image, maxDimension))
                {
                    ImageCodecInfo imageCodecInfo = GetImageEncoder(imageFormat);
                    // Takes the first pattern from the encoder's extension list and strips the
                    // wildcard, so a list starting with "*.PNG" yields ".png".
                    string extension = imageCodecInfo.FilenameExtension.Split(';')[0].Replace("*", "").ToLowerInvariant();
                    string newFilePath = System.IO.Path.GetTempPath() + Guid.NewGuid().ToString() + extension;

                    if (imageFormat == ImageFormat.Jpeg)
                    {
                        // The parameterless EncoderParameters holds one slot, which is filled here
                        // with the quality value.
                        var parameters = new EncoderParameters();
                        parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)jpegQuality);
                        newImage.Save(newFilePath, imageCodecInfo, parameters);
                    }
                    else
                    {
                        newImage.Save(newFilePath, imageFormat);
                    }

                    return newFilePath;
                }
            }
        }

        /// <summary>
        /// Searches the installed encoders linearly by format GUID and returns null when none
        /// matches.
        /// </summary>
        private static ImageCodecInfo GetImageEncoder(ImageFormat format)
        {
            foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageEncoders())
            {
                if (codec.FormatID == format.Guid)
                {
                    return codec;
                }
            }
            return null;
        }
    }
}
