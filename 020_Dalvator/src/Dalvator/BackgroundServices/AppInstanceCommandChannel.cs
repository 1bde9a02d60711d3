/*
 * Lets a second launch of the app hand its command line to the instance already running, over a
 * named pipe tied to the current Windows user. The sender connects, writes the serialized
 * arguments as UTF-8 and closes the pipe. The running instance's hosted service loops on a
 * background task and accepts one client at a time. It reads until the client closes, deserializes
 * the text and queues the resulting action on the UI dispatcher.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows.Threading;
using System.IO.Pipes;
using System.Threading.Tasks;
using System.Threading;
using System.Text;
using System.IO;

using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

using Dalvator.Properties;

namespace Dalvator.BackgroundServices;

internal sealed class AppInstanceCommandChannel : IHostedService
{
    private static readonly TimeSpan ConnectTimeout = TimeSpan.FromSeconds(5);
    private static readonly TimeSpan ErrorRetryDelay = TimeSpan.FromSeconds(1);
    /// <summary>
    /// Computed once per process and used by both client and server, so the two sides meet only
    /// when run under the same user account.
    /// </summary>
    private static readonly string PipeName = BuildPipeName();

    private readonly ILogger logger;
    private readonly Dispatcher dispatcher;
    private readonly CommandLineActionExecutor commandLineActionExecutor;

    public AppInstanceCommandChannel(Dispatcher dispatcher, CommandLineActionExecutor commandLineActionExecutor, ILogger<AppInstanceCommandChannel> logger)
    {
        this.dispatcher = dispatcher ?? throw new ArgumentNullException(nameof(dispatcher));
        this.commandLineActionExecutor = commandLineActionExecutor ?? throw new ArgumentNullException(nameof(commandLineActionExecutor));
        this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    public static void SendToRunningInstance(CommandLineArguments arguments)
    {
        try
        {
            // Any failure is swallowed, including no server answering within the five-second
            // timeout, so the caller cannot tell whether the arguments were delivered.
            using var clientStream = new NamedPipeClientStream(".", PipeName, PipeDirection.Out);
            clientStream.Connect((int)ConnectTimeout.TotalMilliseconds);

            var message = arguments.Serialize();
            var buffer = Encoding.UTF8.GetBytes(message);
            // Disposing the client at the end of the block closes the pipe, and that close is what
            // tells the server's read loop the message is complete.
            clientStream.Write(buffer, 0, buffer.Length);
        }
        catch
        {
            // Do nothing.
        }
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        // The server loop starts on the thread pool and is not awaited, so host startup does not
        // wait for clients.
        _ = Task.Run(RunServerAsync);
        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }

    private static string BuildPipeName()
    {
        using var identity = WindowsIdentity.GetCurrent();

        // identity.User is the account's security identifier, so its string form gives each
        // account a different pipe name.
        return $"{ProductResources.AppInvariantName}InstanceCommandPipe_{identity.User}";
    }

    private async Task RunServerAsync()
    {
        while (true)
        {
            try
            {
                await AcceptConnectionAsync();
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to handle app instance command channel connection");

                // The pause keeps a lasting failure, such as the pipe being unavailable, from
                // turning into a tight loop of errors.
                await Task.Delay(ErrorRetryDelay);
            }
        }
    }

    private async Task AcceptConnectionAsync()
    {
        // Only one server instance exists at a time; a new server stream is created for each
        // connection after the previous one is disposed.
        using var stream = new NamedPipeServerStream(PipeName, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
        await stream.WaitForConnectionAsync();

        var message = await ReadMessageAsync(stream);

        logger.LogInformation("Received command line \"{message}\" from another application instance", message);

        var arguments = CommandLineArguments.Deserialize(message);
            
        // The action runs on the UI thread. BeginInvoke returns at once, so the pipe is released
        // and the next connection accepted without waiting for the action.
        dispatcher.BeginInvoke(async () => await commandLineActionExecutor.ExecuteAsync(arguments));
    }

    private static async Task<string> ReadMessageAsync(NamedPipeServerStream stream)
    {
        var buffer = new byte[4096];
        using var messageStream = new MemoryStream();

        while (true)
        {
            var bytesRead = await stream.ReadAsync(buffer, 0, buffer.Length);
            if (bytesRead == 0)
                break;

            messageStream.Write(buffer, 0, bytesRead);
        }

        // GetBuffer returns the backing array, which can be longer than the data written, so only
        // Length bytes are decoded; Trim then strips surrounding whitespace.
        return Encoding.UTF8.GetString(messageStream.GetBuffer(), 0, (int)messageStream.Length).Trim();
    }
}
