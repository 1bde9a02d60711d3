using System.Threading.Channels;
using VideoModule.Commands;
using VideoModule.OutgoingMessages;

namespace VideoModule
{
    /// <summary>
    /// Encapsulates a channel used access (read/send) commands.
    /// </summary>
    internal interface ICommandConsumer : IEventProducer
    {
        /// <summary>
        /// Commands are read here, and responses are written through Responses.
        /// </summary>
        ChannelReader<Command> Commands { get; }

        ChannelWriter<OutgoingMessage> Responses { get; }
    }
}
