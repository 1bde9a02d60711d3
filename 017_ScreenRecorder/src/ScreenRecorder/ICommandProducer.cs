/*
 * Client-side view: writes commands and holds the whole response channel.
 */
using System.Threading.Channels;
using ScreenRecorder.Commands;
using ScreenRecorder.Responses;

namespace ScreenRecorder
{
    public interface ICommandProducer
    {
        ChannelWriter<ICommand> Commands { get; }

        Channel<IResponse> Responses { get; }
    }
}
