/*
 * Carries the outcome of an editing session: the chosen action, an optional shared-memory image
 * and an optional path. Disposing the result disposes the image.
 */
using Common;
using System;
using System.ComponentModel.DataAnnotations;

namespace VelreTix
{
    public class ScreenshotEditingResult : BaseDisposable
    {
        public ScreenshotEditingAction Action { get; }
        public AudioVideoCore.SharedMemoryRawImage Image { get; }
        public string Path { get; }

        public ScreenshotEditingResult(ScreenshotEditingAction action, AudioVideoCore.SharedMemoryRawImage image, string path = null)
        {
            Action = action;
            Image = image;
            Path = path;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Image?.Dispose();
            }
        }
    }
}
