/*
 * Holds one piece of an uploaded file: its sequence number, the byte position where it starts in
 * the file, and its bytes. Negative index or offset values are rejected.
 */
using System;

namespace Dalvator.SkrApi.RealTimeFileUpload
{
    internal class FileChunk
    {
        public int Index { get; }


        public long Offset { get; }


        /// <summary>
        /// For the last chunk of a file this may be shorter than the reader's chunk size.
        /// </summary>
        public ReadOnlyMemory<byte> Data { get; }


        public FileChunk(int index, long offset, ReadOnlyMemory<byte> data)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            if (offset < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(offset));
            }

            Index = index;
            Offset = offset;
            Data = data;
        }
    }
}
