/*
 * Defines the screenshot formats the app offers (PNG and JPEG), with JPEG as the default. It maps
 * each format to a display name and a file extension, and any other enum value throws
 * InvalidOperationException.
 */
using System;
using System.Collections.Generic;

namespace Dalvator
{
    public class ScreenshotFileFormatsProvider
    {
        public const ScreenshotFileFormat Default = ScreenshotFileFormat.Jpeg;

        /// <summary>
        /// The expression body builds a new list on every access. The list order is also the filter
        /// order in the save dialog.
        /// </summary>
        public static IReadOnlyList<ScreenshotFileFormat> SupportedFormats =>
        [
            ScreenshotFileFormat.Png,
            ScreenshotFileFormat.Jpeg,
        ];

        public string GetDisplayName(ScreenshotFileFormat format)
        {
            return format switch
            {
                ScreenshotFileFormat.Png => "PNG",
                ScreenshotFileFormat.Jpeg => "JPEG",
                _ => throw new InvalidOperationException($"Unknown screenshot file format: {format}."),
            };
        }

        /// <summary>
        /// Extensions carry the leading dot and are lower case, matching the lower-cased comparison
        /// done by ScreenshotSaveFileDialog.
        /// </summary>
        public string GetFileExtension(ScreenshotFileFormat format)
        {
            return format switch
            {
                ScreenshotFileFormat.Png => ".png",
                ScreenshotFileFormat.Jpeg => ".jpg",
                _ => throw new InvalidOperationException($"Unknown screenshot file format: {format}."),
            };
        }
    }
}
