/*
 * Merges several input channels into one output channel ordered by a key taken from each item. The
 * priority queue holds at most one pending item per input. RunAsync writes the smallest pending
 * item and then refills the queue from that same input, so the output is fully sorted when every
 * input is already sorted by key. Reader receives nothing until RunAsync runs, and the output
 * completes when all inputs finish or an error occurs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Priority_Queue;

namespace Common.ChannelPipeline
{
    /// <summary>
    /// 链式Channel的排序合流模块。
    /// </summary>
    /// <typeparam name="TItem">用来排序的元素的类型。</typeparam>
    /// <typeparam name="TKey">用来排序的键的类型。</typeparam>
    public sealed class OrderedJoinBlock<TItem, TKey>
    {
        private readonly IReadOnlyCollection<ChannelReader<TItem>> inputs;
        private readonly Func<TItem, TKey> keySelector;
        private readonly ChannelPipelineBlockOptions options;
        /// <summary>
        /// Each entry keeps the input it came from, so that the next item can be pulled from that
        /// input once the entry is written.
        /// </summary>
        private readonly SimplePriorityQueue<(ChannelReader<TItem> input, TItem value), TKey> orderingQueue;
        private readonly ChannelWriter<TItem> writer;

        /// <summary>
        /// 排序输出的管道。
        /// </summary>
        public ChannelReader<TItem> Reader { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="OrderedJoinBlock{TItem, TKey}"/> class.
        /// </summary>
        /// <param name="inputs">输入的管道。</param>
        /// <param name="keySelector">用来排序的键选择器。</param>
        /// <param name="optionsBuilder">管道设置。</param>
        internal OrderedJoinBlock(
            IReadOnlyCollection<ChannelReader<TItem>> inputs,
            Func<TItem, TKey> keySelector,
            Action<ChannelPipelineBlockOptions> optionsBuilder = null)
        {
            this.inputs = inputs ?? throw new ArgumentNullException(nameof(inputs));
            if (inputs.Contains(null)) throw new ArgumentException("Collection cannot contain null elements.", nameof(inputs));
            this.keySelector = keySelector ?? throw new ArgumentNullException(nameof(keySelector));
            // Options start at their defaults, where Capacity 0 gives an unbounded output, and the
            // optional builder may change them before the channel is created.
            this.options = new ChannelPipelineBlockOptions();
            optionsBuilder?.Invoke(this.options);
            this.orderingQueue = new SimplePriorityQueue<(ChannelReader<TItem>, TItem), TKey>();
            var channel = ChannelPipelineHelper.CreateChannel<TItem>(this.options);
            (this.writer, this.Reader) = (channel.Writer, channel.Reader);
        }

        /// <summary>
        /// 启动该模块。
        /// </summary>
        /// <param name="cancellationToken">取消时触发。</param>
        /// <returns>异步任务。</returns>
        public async Task RunAsync(CancellationToken cancellationToken = default)
        {
            Exception exception = null;
            try
            {
                // Seeding reads the first item of each input in collection order, so it waits
                // until every input has produced one item or completed.
                foreach (var input_ in this.inputs)
                {
                    var input = input_;
                    var (hasValue, value) = await ReadItemAsync(input, cancellationToken);
                    if (hasValue) this.orderingQueue.Enqueue((input, value), this.keySelector(value));
                }
                // Example with inputs A = 1, 4 and B = 2, 3. Queue {1, 2} writes 1 and pulls 4
                // from A. Then {2, 4} writes 2 and pulls 3 from B. Then {3, 4} writes 3 and finds
                // B finished. Finally 4 is written and the loop ends.
                while (this.orderingQueue.Count > 0)
                {
                    var (input, value) = this.orderingQueue.Dequeue();
                    await this.writer.WriteAsync(value, cancellationToken);
                    var (hasValue, newValue) = await ReadItemAsync(input, cancellationToken);
                    if (hasValue) this.orderingQueue.Enqueue((input, newValue), this.keySelector(newValue));
                }
            }
            catch (Exception ex)
            {
                // Failures from an input, the key selector or the output write, including
                // cancellation, are kept and passed to the output rather than rethrown.
                exception = ex;
            }
            // Completing with the captured exception makes downstream readers see it. A null value
            // completes the output normally.
            this.writer.TryComplete(exception);
            // All inputs are drained in the background, not awaited, only after a failure that is
            // not a cancellation, so their writers are not left blocked.
            if (exception != null && !cancellationToken.IsCancellationRequested)
            {
                foreach (var input in this.inputs)
                {
                    ChannelPipelineHelper.ReadAllAsync(input, cancellationToken);
                }
            }
        }

        private async Task<(bool hasValue, TItem value)> ReadItemAsync(
            ChannelReader<TItem> input,
            CancellationToken cancellationToken = default)
        {
            // Returns (false, default) once the input completes. TryRead can miss an item taken by
            // another reader, so the loop waits again.
            while (await input.WaitToReadAsync(cancellationToken))
            {
                if (input.TryRead(out var ret)) return (true, ret);
            }
            return default;
        }
    }

    /// <summary>
    /// 链式Channel的排序合流模块。
    /// </summary>
    public static class OrderedJoinBlock
    {
        /// <summary>
        /// 创建链式Channel的排序合流模块。
        /// </summary>
        /// <typeparam name="TItem">用来排序的元素的类型。</typeparam>
        /// <typeparam name="TKey">用来排序的键的类型。</typeparam>
        /// <param name="inputs">输入的管道。</param>
        /// <param name="keySelector">用来排序的键选择器。</param>
        /// <param name="optionsBuilder">管道设置。</param>
        public static OrderedJoinBlock<TItem, TKey> Create<TItem, TKey>(
            IReadOnlyCollection<ChannelReader<TItem>> inputs,
            Func<TItem, TKey> keySelector,
            Action<ChannelPipelineBlockOptions> optionsBuilder = null)
        {
            return new OrderedJoinBlock<TItem, TKey>(inputs, keySelector, optionsBuilder);
        }
    }
}
