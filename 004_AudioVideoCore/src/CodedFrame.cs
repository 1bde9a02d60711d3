using System;
using Common;

namespace AudioVideoCore
{
    /// <summary>
    /// Represents a fragment of compressed audio or video.
    /// </summary>
    public class CodedFrame: BaseDisposable
    {
        /// <summary>
        /// The actual data buffer, for instance an array of bytes representing an H264 NAL encoding a picture.
        /// </summary>
        public Memory<byte> Data { get; }
        
        /// <summary>
        /// Timestamp of the coded data that may be used for synchronization.
        /// </summary>
        public FrameTimestamp Timestamp { get; set; }
       
        /// <summary>
        /// Indicates that the frame data has the complete coded picture or no further picture data is available.
        /// </summary>
        public bool IsKey { get; }

        /// <summary>
        /// Constructs the frame.
        /// </summary>
        /// <param name="data">The coded data to add to this instance.</param>
        /// <param name="timestamp">The timestamp of the data sample.</param>
        /// <param name="isKey">When true indicates a key picture that can be decoded independently of other pictures.</param>
        public CodedFrame(Memory<byte> data, FrameTimestamp timestamp, bool isKey = false)
        {
            // Memory<byte> is a view, so the caller's buffer is shared, not copied. Later changes
            // to it show through Data.
            Data = data;
            // Timestamp stays settable, while Data and IsKey are fixed at construction.
            Timestamp = timestamp;
            IsKey = isKey;
        }
    }
}
