/*
 * Exposes a channel writer used for pushing unsolicited event messages.
 */
using System.Threading.Channels;
using ScreenRecorder.Responses;

namespace ScreenRecorder
{
    public interface IEventProducer
    {
        ChannelWriter<IResponse> Events { get; }
    }
}
