/*
 * Drains a channel reader, calling a synchronous action on each item until the channel completes
 * or cancellation is requested.
 */
using System;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace Common.ChannelPipeline;

public sealed class ActionBlock<TInput>
{
    private readonly ChannelReader<TInput> input;
    private readonly Action<TInput> action;
    
    internal ActionBlock(ChannelReader<TInput> input, Action<TInput> action)
    {
        this.input = input;
        this.action = action;
    }

    public async Task RunAsync(CancellationToken cancellationToken = default)
    {
        // Returns false once the writer completes and the channel is empty, ending the loop;
        // cancellation throws instead.
        while (await this.input.WaitToReadAsync(cancellationToken))
        {
            // TryRead can fail if another reader took the item first.
            if (this.input.TryRead(out TInput? value))
            {
                // An exception here ends RunAsync.
                this.action(value);
            }
        }
    }
}

public static class ActionBlock
{
    public static ActionBlock<TInput> Create<TInput>(ChannelReader<TInput> input, Action<TInput> action)
    {
        return new ActionBlock<TInput>(input, action);
    }
}
