using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace Dalvator
{
    public sealed partial class VideoModule
    {
        /// <summary>
        /// Serves one connection of the recorder: waits for it on the pipe, hands it to the waiting
        /// ConnectAsync and reads its messages until the pipe closes. The accept loop then listens
        /// for the next one. Cancellation closes the connection and with it the pipe, on which the
        /// recorder exits by itself.
        /// </summary>
        private async Task AcceptConnectionAsync(CancellationToken cancellationToken)
        {
            using var stream = new NamedPipeServerStream(pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Message, PipeOptions.Asynchronous);
            await stream.WaitForConnectionAsync(cancellationToken).ConfigureAwait(false);
            logger.LogInformation("Video module connected");

            using var newConnection = new VideoModuleConnection(stream, ProcessEvent, loggerFactory.CreateLogger<VideoModuleConnection>());
            using var registration = cancellationToken.Register(newConnection.Dispose);
            lock (InternalDisposeLockObject)
            {
                connection = newConnection;
                connectedTcs?.TrySetResult(newConnection);
            }

            // Disposing the connection when the reading ends makes it count as disconnected and
            // fails the commands still waiting for a response.
            await newConnection.ReadMessagesAsync().ConfigureAwait(false);
        }
    }
}
