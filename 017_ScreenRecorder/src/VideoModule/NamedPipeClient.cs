/*
 * Relays traffic between a message-mode named pipe to a server on the local machine and the
 * in-process message channel. RunAsync connects, then runs two loops that share the pipe stream
 * held in a field. One loop reads each pipe message as a UTF-8, pipe-separated command line,
 * builds a command through the factory and queues it. The other drains queued responses and events
 * and writes their string form back. When either loop ends, the other is cancelled and both are
 * awaited.
 */
using System.IO.Pipes;
using System.Text;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Nito.AsyncEx;
using VideoModule.Commands;
using VideoModule.OutgoingMessages;
using VideoModule.OutgoingMessages.Events;
using VideoModule.OutgoingMessages.Responses;
using VideoModuleContract;

namespace VideoModule;

/// <summary>
/// Named-pipe client that communicates with the server process, reading commands
/// and writing responses and events over a message-mode named pipe.
/// </summary>
internal class NamedPipeClient
{
    /// <summary>
    /// Receive buffer size in bytes; a pipe message longer than this is rejected rather than parsed
    /// in pieces.
    /// </summary>
    private const int MaxMessageSize = 65536;

    private static readonly TimeSpan ConnectTimeout  = TimeSpan.FromSeconds(5);

    private readonly ILogger logger;

    private readonly ICommandProducer messageChannel;
    private readonly CommandFactory commandFactory;

    /// <summary>
    /// Assigned by RunAsync and read by both loops, so the loops only work once RunAsync has
    /// created it.
    /// </summary>
    private NamedPipeClientStream? clientStream;

    /// <summary>
    /// Initializes a new instance of the <see cref="NamedPipeClient"/> class.
    /// </summary>
    public NamedPipeClient(
        ICommandProducer messageChannel,
        CommandFactory commandFactory,
        ILogger<NamedPipeClient>? logger = null)
    {
        this.logger = (ILogger?)logger ?? NullLogger.Instance;

        this.messageChannel = messageChannel ?? throw new ArgumentNullException(nameof(messageChannel));
        this.commandFactory = commandFactory ?? throw new ArgumentNullException(nameof(commandFactory));
    }

    /// <summary>
    /// Connects to the server and runs the bidirectional pipe loop until cancelled or the server closes the connection.
    /// </summary>
    public async Task RunAsync(string pipeName, CancellationToken cancellationToken)
    {
        // Assigning the field here lets the loop methods reach the stream; "." names the local
        // machine.
        using var clientStream = this.clientStream = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

        logger.LogInformation("Connecting to server...");
        // Converts the five-second timeout to 5000 ms; if no server accepts in time, ConnectAsync
        // throws a TimeoutException out of RunAsync.
        await clientStream.ConnectAsync((int)ConnectTimeout.TotalMilliseconds, cts.Token);
        logger.LogInformation("Connected");

        // Message mode makes each read return at most one message, which the IsMessageComplete
        // check in the read loop relies on.
        clientStream.ReadMode = PipeTransmissionMode.Message;

        Task[] tasks = [ReadCommandsAsync(cts.Token), SendOutgoingMessagesAsync(cts.Token)];

        // Whichever loop ends first (server closed, successful terminate, or an exception)
        // triggers cancellation of the other; WhenAll then rethrows any loop failure, including
        // the cancellation.
        await Task.WhenAny(tasks);
        cts.Cancel();
        await Task.WhenAll(tasks);
    }

    private async Task ReadCommandsAsync(CancellationToken cancellationToken)
    {
        var buffer = new byte[MaxMessageSize];

        while (true)
        {
            // WaitAsync makes the read stop on cancellation even if the pipe read itself does not
            // observe the token.
            int read = await clientStream!.ReadAsync(buffer, 0, buffer.Length, cancellationToken).WaitAsync(cancellationToken);
            if (read == 0)
            {
                logger.LogInformation("Server closed the connection, exiting");
                break;
            }

            // A message larger than the buffer leaves IsMessageComplete false; throwing here ends
            // the read loop instead of treating part of a message as a command.
            if (!clientStream!.IsMessageComplete)
            {
                throw new InvalidDataException($"Received message exceeds {MaxMessageSize} bytes.");
            }

            try
            {
                string commandLine = Encoding.UTF8.GetString(buffer, 0, read);
                // For example, "cmd|a|b" gives name "cmd" and arguments ["a", "b"]; an empty
                // message gives name "" and no arguments.
                string[] parts = commandLine.Split('|');
                string commandName = parts.First();
                string[] arguments = parts.Skip(1).ToArray();

                if (CanLogCommand(commandName))
                {
                    // The blank line visually separates consecutive commands in the log.
                    logger.LogInformation("");
                    logger.LogInformation("Received command \"{command}\"", commandLine);
                }

                try
                {
                    Command command = commandFactory.CreateCommand(commandName, arguments);
                    await messageChannel.Commands.WriteAsync(command);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Error parsing command \"{command}\"", commandName);
                    // Parse failures go back to the server as an ErrorResponse tagged with the
                    // command name, and reading continues.
                    await messageChannel.OutgoingMessages.Writer.WriteAsync(new ErrorResponse(commandName, ex));
                }
            }
            catch (Exception ex)
            { 
                // Keeps the read loop alive when reporting the error itself fails.
                logger.LogError(ex, "Command parsing error");
            }
        }
    }

    private async Task SendOutgoingMessagesAsync(CancellationToken cancellationToken)
    {
        while (true)
        {
            // Throws OperationCanceledException once the token is cancelled, which is how this
            // loop ends when the reader finishes first.
            OutgoingMessage outgoing = await messageChannel.OutgoingMessages.Reader.ReadAsync(cancellationToken);

            if (outgoing is Event)
            {
                if (logger.IsEnabled(LogLevel.Debug))
                {
                    logger.LogDebug("Sending event \"{event}\"", outgoing);
                }
            }
            else if (outgoing is Response resp)
            {
                if (CanLogCommand(resp.Kind))
                {
                    logger.LogInformation("Sending response \"{response}\"", outgoing);
                }
            }

            // Each outgoing message is written in one call, so the server receives it as one pipe
            // message.
            byte[] bytes = Encoding.UTF8.GetBytes(outgoing!.ToString());
            await clientStream!.WriteAsync(bytes, 0, bytes.Length, cancellationToken).WaitAsync(cancellationToken);

            if (outgoing is Event)
            {
                if (logger.IsEnabled(LogLevel.Debug))
                {
                    logger.LogDebug("Event sent");
                }
            }
            else if (outgoing is Response resp2)
            {
                if (CanLogCommand(resp2.Kind))
                {
                    logger.LogInformation("Response sent");
                }
            }

            // A successful terminate ends the run only after its response has been sent; a failed
            // terminate keeps the connection open.
            if (outgoing is Response terminateResponse &&
                terminateResponse.Kind == VideoModuleCommand.terminate &&
                terminateResponse.Exception == null)
            {
                throw new OperationCanceledException();
            }
        }
    }

    /// <summary>
    /// Only "captureGetFrame" is kept out of info-level logging, for both received commands and
    /// their responses.
    /// </summary>
    private static bool CanLogCommand(string commandName) => commandName != "captureGetFrame";
    private static bool CanLogCommand(VideoModuleCommand commandKind) => CanLogCommand(commandKind.ToString());
}
