/*
 * Builds the channels the pipeline blocks write to, and discards leftover input so that a stopped
 * block does not leave its upstream writer stuck.
 */
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace Common.ChannelPipeline
{
    internal static class ChannelPipelineHelper
    {
        /// <summary>
        /// 根据设置创建Channel。
        /// </summary>
        /// <typeparam name="TItem">Channel的元素的类型。</typeparam>
        /// <param name="options">设置。</param>
        public static Channel<TItem> CreateChannel<TItem>(ChannelPipelineBlockOptions options)
        {
            // Capacity 0 means unbounded, and FullMode is then ignored. For example, Capacity 100
            // with Wait makes writers wait once 100 items are queued.
            return options.Capacity == 0
                ? Channel.CreateUnbounded<TItem>()
                : Channel.CreateBounded<TItem>(new BoundedChannelOptions(options.Capacity)
                {
                    FullMode = options.FullMode
                });
        }

        public static async Task ReadAllAsync<TItem>(
            ChannelReader<TItem> channelReader,
            CancellationToken cancellationToken = default)
        {
            while (await channelReader.WaitToReadAsync(cancellationToken))
            {
                // Items are read and thrown away until the channel completes.
                channelReader.TryRead(out _);
            }
        }
    }
}
