/*
 * Command-side view: reads commands and writes responses and events through channels.
 */
using System.Threading.Channels;
using ScreenRecorder.Commands;
using ScreenRecorder.Responses;

namespace ScreenRecorder
{
    public interface ICommandConsumer : IEventProducer
    {
        ChannelReader<ICommand> Commands { get; }

        ChannelWriter<IResponse> Responses { get; }
    }
}
