using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Dalvator.SkrApi
{
    public class ProgressableStreamContent : HttpContent
    {
        /// <summary>
        /// Determines the size of the chunk of data to copy from the source stream.
        /// The default value is 4K (4096 bytes).
        /// </summary>
        private const int BufferSize = 4096;

        private readonly Stream content;
        private readonly IProgress<long> progressHandler;


        /// <summary>
        /// Lets the owner specify a progress callback that gets invoked
        /// when data is being copied to the target stream.
        /// </summary>
        /// <param name="content">The source stream to copy from.</param>
        /// <param name="progressHandler">The object that can receive progress reports.</param>
        public ProgressableStreamContent(Stream content, IProgress<long> progressHandler = null)
        {
            this.content = content ?? throw new ArgumentNullException("content");
            this.progressHandler = progressHandler;
        }


        /// <summary>
        /// The source stream is rewound first, so a retried send uploads the whole body again
        /// instead of sending from where the last attempt stopped.
        /// </summary>
        protected override async Task SerializeToStreamAsync(
            Stream stream, TransportContext context
        )
        {
            content.Position = 0;
            var buffer = new Byte[BufferSize];
            long uploaded = 0;

            while (true)
            {
                var length = await content.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false);

                if (length <= 0)
                {
                    break;
                }

                await stream.WriteAsync(buffer, 0, length).ConfigureAwait(false);

                uploaded += length;
                // The report is the cumulative byte count, not the size of this block. For
                // example, a 10000-byte body reports 4096, 8192 and then 10000.
                progressHandler?.Report(uploaded);
            }
        }


        /// <summary>
        /// This always reports a known length, so the request goes out with Content-Length instead
        /// of chunked transfer. It therefore requires a seekable source stream.
        /// </summary>
        protected override bool TryComputeLength(out long length)
        {
            length = content.Length;
            return true;
        }


        /// <summary>
        /// Disposing this content also disposes the source stream it wraps.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                content.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
