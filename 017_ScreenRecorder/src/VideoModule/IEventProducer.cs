using System.Threading.Channels;
using VideoModule.OutgoingMessages;

namespace VideoModule
{
    /// <summary>
    /// Encapsulates a channel used access (write/send) asynchronous events.
    /// </summary>
    internal interface IEventProducer
    {
        /// <summary>
        /// Events share the channel type with responses, so both reach the host through the same
        /// writer.
        /// </summary>
        ChannelWriter<OutgoingMessage> Events { get; }
    }
}
