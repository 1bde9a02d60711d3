using System.Threading.Channels;
using VideoModule.Commands;
using VideoModule.OutgoingMessages;

namespace VideoModule;

/// <summary>
/// Manages in-process communication using message channels.
/// </summary>
/// <remarks>
/// This class provides infrastructure for message-based communication between
/// VideoModule components, enabling commands, responses, and events to flow
/// through the system using <see cref="Channel{T}"/>.
/// </remarks>
internal class MessageChannel : ICommandProducer, ICommandConsumer, IEventProducer
{
    /// <summary>
    /// Unbounded, so TryWrite from audio callbacks never fails for lack of space and producers
    /// never wait; a stalled reader lets the queue grow without limit.
    /// </summary>
    private readonly Channel<Command> commands = Channel.CreateUnbounded<Command>();
    private readonly Channel<OutgoingMessage> outgoingMessages = Channel.CreateUnbounded<OutgoingMessage>();

    ChannelWriter<Command> ICommandProducer.Commands => commands.Writer;

    /// <summary>
    /// Exposes the whole channel because the pipe client writes error responses and also reads
    /// every outgoing message to send it.
    /// </summary>
    Channel<OutgoingMessage> ICommandProducer.OutgoingMessages => outgoingMessages;

    ChannelReader<Command> ICommandConsumer.Commands => commands.Reader;

    /// <summary>
    /// Responses and events share one writer, so the pipe sends them in the order they were
    /// written.
    /// </summary>
    ChannelWriter<OutgoingMessage> ICommandConsumer.Responses => outgoingMessages.Writer;

    ChannelWriter<OutgoingMessage> IEventProducer.Events => outgoingMessages.Writer;
}
