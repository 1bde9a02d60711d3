/*
 * Expands each item of an input channel into zero or more items, written in order to its own
 * output channel. For each input item, RunAsync writes every element of the sequence transformFunc
 * returns. After the input ends or something fails, it writes the items of an optional completion
 * callback, completes the output with any captured error and drains unread input. Output is
 * available through Reader while RunAsync runs.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace Common.ChannelPipeline
{
    /// <summary>
    /// 链式Channel的一对多转换模块。
    /// </summary>
    /// <typeparam name="TInput">输入元素的类型。</typeparam>
    /// <typeparam name="TOutput">输出元素的类型。</typeparam>
    public sealed class TransformManyBlock<TInput, TOutput>
    {
        private readonly ChannelReader<TInput> input;
        private readonly Func<TInput, IEnumerable<TOutput>> transformFunc;
        /// <summary>
        /// Called once at the end with the exception that stopped the main loop, or null, to add
        /// closing items.
        /// </summary>
        private readonly Func<Exception, IEnumerable<TOutput>> completionFunc;
        private readonly ChannelPipelineBlockOptions options;
        private readonly ChannelWriter<TOutput> writer;

        /// <summary>
        /// 转换输出的管道。
        /// </summary>
        public ChannelReader<TOutput> Reader { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TransformManyBlock{TInput, TOutput}"/> class.
        /// </summary>
        /// <param name="input">输入的管道。</param>
        /// <param name="transformFunc">转换操作。</param>
        /// <param name="completionFunc">上游完成时返回的额外元素。可为null。</param>
        /// <param name="optionsBuilder">管道设置。</param>
        internal TransformManyBlock(
            ChannelReader<TInput> input,
            Func<TInput, IEnumerable<TOutput>> transformFunc,
            Func<Exception, IEnumerable<TOutput>> completionFunc = null,
            Action<ChannelPipelineBlockOptions> optionsBuilder = null)
        {
            this.input = input ?? throw new ArgumentNullException(nameof(input));
            this.transformFunc = transformFunc ?? throw new ArgumentNullException(nameof(transformFunc));
            this.completionFunc = completionFunc;
            this.options = new ChannelPipelineBlockOptions();
            optionsBuilder?.Invoke(this.options);
            var channel = ChannelPipelineHelper.CreateChannel<TOutput>(this.options);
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
                // A faulted upstream makes this wait throw, so its exception is caught below and
                // forwarded to the output.
                while (await this.input.WaitToReadAsync(cancellationToken))
                {
                    if (this.input.TryRead(out var value))
                    {
                        // A null sequence writes nothing. For example, a result of [a, b] for one
                        // input item writes a, then b, before the next item is read. The sequence
                        // is enumerated here, so exceptions thrown while enumerating it are caught
                        // like any other.
                        foreach (var value_ in this.transformFunc(value) ?? Array.Empty<TOutput>())
                        {
                            await this.writer.WriteAsync(value_, cancellationToken);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Captured, not rethrown, so the completion callback and output completion still
                // run. Cancellation lands here too, as an OperationCanceledException.
                exception = ex;
            }
            try
            {
                if (this.completionFunc != null)
                {
                    foreach (var value in this.completionFunc(exception) ?? Array.Empty<TOutput>())
                    {
                        await this.writer.WriteAsync(value, cancellationToken);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure in the completion step is recorded only if nothing failed before it.
                if (exception == null) exception = ex;
            }
            // Downstream readers see this exception when they next wait on Reader. RunAsync itself
            // returns normally.
            this.writer.TryComplete(exception);
            // Skipped when the input has already completed or cancellation was requested.
            // Otherwise leftover input is discarded without awaiting, so upstream writers can
            // finish.
            if (!this.input.Completion.IsCompleted && !cancellationToken.IsCancellationRequested)
                ChannelPipelineHelper.ReadAllAsync(this.input, cancellationToken);
        }
    }

    /// <summary>
    /// 链式Channel的一对多转换模块。
    /// </summary>
    public static class TransformManyBlock
    {
        /// <summary>
        /// 创建链式Channel的一对多转换模块。
        /// </summary>
        /// <typeparam name="TInput">输入元素的类型。</typeparam>
        /// <typeparam name="TOutput">输出元素的类型。</typeparam>
        /// <param name="input">输入的管道。</param>
        /// <param name="transformFunc">转换操作。</param>
        /// <param name="completionFunc">上游完成时返回的额外元素。可为null。</param>
        /// <param name="optionsBuilder">管道设置。</param>
        public static TransformManyBlock<TInput, TOutput> Create<TInput, TOutput>(
            ChannelReader<TInput> input,
            Func<TInput, IEnumerable<TOutput>> transformFunc,
            Func<Exception, IEnumerable<TOutput>> completionFunc = null,
            Action<ChannelPipelineBlockOptions> optionsBuilder = null)
        {
            return new TransformManyBlock<TInput, TOutput>(input, transformFunc, completionFunc, optionsBuilder);
        }
    }
}
