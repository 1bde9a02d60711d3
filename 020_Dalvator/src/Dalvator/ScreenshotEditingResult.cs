using System.IO;
using AudioVideoCore;
using Common;

namespace Dalvator
{
    /// <summary>
    /// Disposing the result disposes its image, so the caller has to keep it alive for as long as
    /// it uses the pixels.
    /// </summary>
    public class ScreenshotEditingResult : BaseDisposable
    {
        /// <summary>
        /// Editing action that has been made by a user.
        /// </summary>
        public ScreenshotEditingAction Action { get; }

        /// <summary>
        /// Image to "return" that has been obtained on last selection.
        /// </summary>
        public RawImage? Image { get; }

        /// <summary>
        /// Path of the image that has been save on disk.
        /// </summary>
        /// <remarks>
        /// This path can be different than the one user selected since application may add default extension if there is none.
        /// </remarks>
        public string? Path { get; }

        /// <summary>
        /// Image is null for Close; path is set only for SaveToFile.
        /// </summary>
        public ScreenshotEditingResult(ScreenshotEditingAction action, RawImage? image, string? path = null)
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
