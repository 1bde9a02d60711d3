/*
 * Pairs a captured image with its timestamp and owns that image, disposing it together with the
 * frame.
 */
using Common;

using System;
using System.Buffers;
using System.Numerics;

namespace AudioVideoCore {
    public class VideoFrame : BaseDisposable {
        public RawImage Image { get; }

        public FrameTimestamp Timestamp { get; set; }

        public VideoFrame(RawImage image, FrameTimestamp timestamp) {
            Image = image ?? throw new ArgumentNullException(nameof(image));
            Timestamp = timestamp;
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                Image.Dispose();
            }
        }
    }
}
