using System.Threading.Channels;
using VideoModule.Commands;
using VideoModule.OutgoingMessages;

namespace VideoModule
{
    /// <summary>
    /// Encapsulates a channel used access (write/send) commands.
    /// </summary>
    internal interface ICommandProducer
    {
        ChannelWriter<Command> Commands { get; }

        /// <summary>
        /// The whole channel is exposed so the pipe side can read outgoing messages.
        /// </summary>
        Channel<OutgoingMessage> OutgoingMessages { get; }
    }
}
