/*
 * Asks the user where to save a screenshot and returns a path that ends in one of the supported
 * extensions. It builds the Save dialog's filter from the supported formats in list order and
 * preselects the format stored in settings. If the chosen name lacks an accepted extension, it
 * appends the extension of whichever filter was active when the dialog closed. Returns null when
 * the user cancels.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Dalvator
{
    public class ScreenshotSaveFileDialog
    {
        private readonly Settings settings;
        private readonly ScreenshotFileFormatsProvider screenshotFileFormatsProvider;

        public ScreenshotSaveFileDialog(Settings settings, ScreenshotFileFormatsProvider screenshotFileFormatsProvider)
        {
            this.settings = settings;
            this.screenshotFileFormatsProvider = screenshotFileFormatsProvider;
        }

        /// <param name="baseFileName">Name without the extension</param>
        /// <returns>Full path to the selected file or null if the user has cancelled the dialog</returns>
        public string? Show(string baseFileName)
        {
            if (baseFileName == null)
            {
                throw new ArgumentNullException(nameof(baseFileName));
            }

            var filter = "";
            // SaveFileDialog.FilterIndex is 1-based, so counting starts at 1.
            var index = 1;
            // Stays on the first filter if the format from settings is not in the supported list.
            var defaultFilterIndex = 1;
            var supportedFormats = ScreenshotFileFormatsProvider.SupportedFormats;
            var acceptedExtensions = supportedFormats
                .Select(screenshotFileFormatsProvider.GetFileExtension).ToList();
            foreach (var format in supportedFormats)
            {
                if (filter != "")
                {
                    filter += "|";
                }

                // With the current list this produces "PNG|*.png|JPEG|*.jpg", i.e. alternating
                // display text and pattern.
                filter += screenshotFileFormatsProvider.GetDisplayName(format) + "|*" + screenshotFileFormatsProvider.GetFileExtension(format);
                // With Jpeg in settings, this selects index 2.
                if (format == settings.ScreenshotFileFormat)
                {
                    defaultFilterIndex = index;
                }
                ++index;
            }

            var dialog = new SaveFileDialog
            {
                Filter = filter,
                FilterIndex = defaultFilterIndex,
                FileName = baseFileName
            };

            // ShowDialog returns bool?; both null and false are treated as a cancel.
            if (!dialog.ShowDialog().GetValueOrDefault())
            {
                return null;
            }

            var fileName = dialog.FileName;

            // Change the extension only if the file name doesn't have one of the accepted extensions
            if (acceptedExtensions.Contains(Path.GetExtension(fileName).ToLowerInvariant()))
            {
                return fileName;
            }

            // acceptedExtensions has the same order as the filter, so FilterIndex - 1 picks the
            // matching extension. Example: "shot" or "shot.bmp" with the JPEG filter active
            // becomes "shot.jpg".
            var extension = acceptedExtensions[dialog.FilterIndex - 1];
            return Path.ChangeExtension(fileName, extension);
        }
    }
}
