/*
 * Connects to a named pipe server on the local machine and runs two loops at once over the same
 * stream. One loop turns each incoming UTF-8 message into a command through the factory and queues
 * it. The other loop drains the response channel and writes each response back over the pipe.
 * Whichever loop finishes first cancels the shared linked token, which stops the other loop. Both
 * loops use the stream that RunAsync assigns, so they must only be started from there.
 */
using Microsoft.Extensions.Logging;

using Nito.AsyncEx;

using ScreenRecorder.Commands;
using ScreenRecorder.Responses;

using System;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace ScreenRecorder;

public class NamedPipeClient
{
    private static readonly TimeSpan ConnectTimeout = TimeSpan.FromSeconds(5);

    private readonly ILogger logger;
    private readonly ICommandProducer commandQueue;
    private readonly CommandFactory commandFactory;
    /// <summary>
    /// Assigned by RunAsync and disposed when it returns; the loops dereference it with the
    /// null-forgiving operator.
    /// </summary>
    private NamedPipeClientStream? clientStream;

    public NamedPipeClient(ICommandProducer commandQueue, CommandFactory commandFactory, ILogger<NamedPipeClient>? logger = null)
    {
        this.logger = logger ?? Microsoft.Extensions.Logging.Abstractions.NullLogger<NamedPipeClient>.Instance;
        this.commandQueue = commandQueue ?? throw new ArgumentNullException(nameof(commandQueue));
        this.commandFactory = commandFactory ?? throw new ArgumentNullException(nameof(commandFactory));
    }

    public async Task RunAsync(string pipeName, CancellationToken cancellationToken)
    {
        using (clientStream = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous))
        {
            using (var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                var token = cts.Token;

                logger.LogInformation("Connecting to server...");
                // Waits up to 5000 ms for the server; if no connection is made in that time, the
                // exception propagates and neither loop starts.
                await clientStream.ConnectAsync((int)ConnectTimeout.TotalMilliseconds, token);
                logger.LogInformation("Connected");

                // Message mode needs a connected pipe, so it is set only after ConnectAsync; each
                // read then returns one message from the server.
                clientStream.ReadMode = PipeTransmissionMode.Message;

                var tasks = new Task[]
                {
                    ReadCommandsAsync(token),
                    SendResponsesAsync(token),
                };

                // Waits only for the first loop to end, for example the reader seeing the server
                // close the pipe or the sender passing on a TerminateResponse.
                await Task.WhenAny(tasks);

                cts.Cancel();

                // After the cancel, the remaining loop throws on the token, so this await rethrows
                // that cancellation to the caller.
                await Task.WhenAll(tasks);
            }
        }
    }

    private async Task ReadCommandsAsync(CancellationToken cancellationToken)
    {
        var buffer = new byte[1024 * 4];

        while (true)
        {
            // WaitAsync lets the token end the wait even if the pipe read itself does not respond
            // to cancellation.
            var read = await clientStream!.ReadAsync(buffer, 0, buffer.Length, cancellationToken).WaitAsync(cancellationToken);

            if (read == 0)
            {
                logger.LogInformation("Server closed the connection, exiting");
                break;
            }

            try
            {
                var commandText = Encoding.UTF8.GetString(buffer, 0, read);

                logger.LogInformation("");
                logger.LogInformation("Received command \"{command}\"", commandText);

                // "start|a|b" gives name "start" and arguments ["a", "b"]; "stop" gives "stop" and
                // an empty argument array.
                var split = commandText.Split('|');
                var commandName = split.First();
                var arguments = split.Skip(1).ToArray();

                try
                {
                    var command = commandFactory.CreateCommand(commandName, arguments);

                    await commandQueue.Commands.WriteAsync(command);
                }
                catch (Exception e)
                {
                    logger.LogError(e, "Error parsing command \"{command}\"", commandName);

                    await commandQueue.Responses.Writer.WriteAsync(new ErrorResponse(commandName, e));
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "Command parsing error");
            }
        }
    }

    private async Task SendResponsesAsync(CancellationToken cancellationToken)
    {
        while (true)
        {
            var response = await commandQueue.Responses.Reader.ReadAsync(cancellationToken);

            // Events are logged only at Debug level, while all other responses are logged at
            // Information.
            if (response is Events.IEvent)
            {
                if (logger.IsEnabled(LogLevel.Debug))
                {
                    logger.LogDebug("Sending event \"{event}\"", response);
                }
            }
            else
            {
                logger.LogInformation("Sending response \"{response}\"", response);
            }

            var responseBytes = Encoding.UTF8.GetBytes(response.ToString());

            await clientStream!.WriteAsync(responseBytes, 0, responseBytes.Length, cancellationToken).WaitAsync(cancellationToken);

            if (response is Events.IEvent)
            {
                if (logger.IsEnabled(LogLevel.Debug))
                {
                    logger.LogDebug("Event sent");
                }
            }
            else
            {
                logger.LogInformation("Response sent");
            }

            // The terminate response is written first, then the loop ends by throwing. This
            // completes the WhenAny wait in RunAsync and cancels the reader.
            if (response is TerminateResponse)
            {
                throw new OperationCanceledException();
            }
        }
    }
}
