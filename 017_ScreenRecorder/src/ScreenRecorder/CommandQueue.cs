/*
 * Connects a command producer and consumer through two unbounded channels. Commands flow to the
 * consumer, while its responses and any events share one response channel, which the producer
 * holds in full.
 */
using Common;
using ScreenRecorder.Commands;
using ScreenRecorder.Responses;
using System.Threading.Channels;

namespace ScreenRecorder
{
	public class CommandQueue : ICommandProducer, ICommandConsumer, IEventProducer
	{
		private readonly Channel<ICommand> commands = Channel.CreateUnbounded<ICommand>();
		private readonly Channel<IResponse> responses = Channel.CreateUnbounded<IResponse>();

		ChannelWriter<ICommand> ICommandProducer.Commands => commands.Writer;

		Channel<IResponse> ICommandProducer.Responses => responses;

		ChannelReader<ICommand> ICommandConsumer.Commands => commands.Reader;

		ChannelWriter<IResponse> ICommandConsumer.Responses => responses.Writer;

		ChannelWriter<IResponse> IEventProducer.Events => responses.Writer;
	}
}
