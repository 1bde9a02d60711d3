/*
 * Ends a channel pipeline by reading each item from an input channel and passing it to a
 * caller-supplied action. It writes no output. RunAsync runs the block and finishes when the input
 * completes, when it is cancelled or when the action throws.
 */
using System;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace Common.ChannelPipeline
{
    /// <summary>
    /// 链式Channel的消费模块。
    /// </summary>
    /// <typeparam name="TInput">消费的元素的类型。</typeparam>
    public sealed class ConsumeBlock<TInput>
    {
        private readonly ChannelReader<TInput> input;
        private readonly Action<TInput> consumeAction;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConsumeBlock{TInput}"/> class.
        /// </summary>
        /// <param name="input">输入的管道。</param>
        /// <param name="consumeAction">消费元素所要执行的操作。</param>
        internal ConsumeBlock(ChannelReader<TInput> input, Action<TInput> consumeAction)
        {
            this.input = input ?? throw new ArgumentNullException(nameof(input));
            this.consumeAction = consumeAction ?? throw new ArgumentNullException(nameof(consumeAction));
        }

        /// <summary>
        /// 启动该模块。
        /// </summary>
        /// <param name="cancellationToken">取消时触发。</param>
        /// <returns>异步任务。</returns>
        public async Task RunAsync(CancellationToken cancellationToken = default)
        {
            try
            {
                // WaitToReadAsync returns false once the input completes normally. It throws if
                // the input completed with an exception, so upstream failures surface here.
                while (await this.input.WaitToReadAsync(cancellationToken))
                {
                    // TryRead can still fail when another reader took the item first, so the loop
                    // simply waits again.
                    if (this.input.TryRead(out var _input))
                    {
                        // Exceptions from the action are not caught: they end the loop and
                        // propagate out of RunAsync after the finally block.
                        this.consumeAction(_input);
                    }
                }
            }
            finally
            {
                // When the loop stops early without cancellation, the rest of the input is drained
                // in the background, not awaited, so an upstream writer on a bounded channel is
                // not left blocked.
                if (!this.input.Completion.IsCompleted && !cancellationToken.IsCancellationRequested)
                    ChannelPipelineHelper.ReadAllAsync(this.input, cancellationToken);
            }
        }
    }

    /// <summary>
    /// 链式Channel的消费模块的辅助方法。
    /// </summary>
    public static class ConsumeBlock
    {
        /// <summary>
        /// 创建链式Channel的消费模块。
        /// </summary>
        /// <typeparam name="TInput">消费的元素的类型。</typeparam>
        /// <param name="input">输入的管道。</param>
        /// <param name="consumeAction">消费元素所要执行的操作。</param>
        public static ConsumeBlock<TInput> Create<TInput>(ChannelReader<TInput> input, Action<TInput> consumeAction)
        {
            return new ConsumeBlock<TInput>(input, consumeAction);
        }
    }
}
