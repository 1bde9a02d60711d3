#nullable enable
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Common;
using Microsoft.Extensions.Logging;
using Nito.AsyncEx;
using VideoModuleContract;

namespace Dalvator
{
    /// <summary>
    /// Object that represents a connection to the video module.
    /// </summary>
    [AnyThread]
    internal sealed class VideoModuleConnection : SafeDisposable
    {
        // This task is completed when the connection is disposed
        public Task Closed => closedTcs.Task;

        /// <summary>
        /// Messages are framed by the pipe in message mode, so one read returns one whole message
        /// when it fits the buffer.
        /// </summary>
        private readonly ILogger logger;
        private readonly NamedPipeServerStream stream;

        // Waiters for responses to sent commands, per command in the order of sending; guarded by the object's lock
        private readonly Dictionary<VideoModuleCommand, Queue<TaskCompletionSource<VideoModuleResponse>>> pendingResponses =
            new Dictionary<VideoModuleCommand, Queue<TaskCompletionSource<VideoModuleResponse>>>();

        /// <summary>
        /// Cancelled on dispose; ends the read loop and any write still waiting on the pipe.
        /// </summary>
        private readonly CancellationTokenSource closeCts = new CancellationTokenSource();

        /// <summary>
        /// Continuations run asynchronously so that waiters on Closed never run inside the dispose
        /// lock.
        /// </summary>
        private readonly TaskCompletionSource<object?> closedTcs = new TaskCompletionSource<object?>(TaskCreationOptions.RunContinuationsAsynchronously);
        private readonly Action<VideoModuleEvent, IReadOnlyList<string>> eventHandler;

        public VideoModuleConnection(NamedPipeServerStream stream, Action<VideoModuleEvent, IReadOnlyList<string>> eventHandler, ILogger<VideoModuleConnection> logger)
        {
            this.stream = stream;
            this.eventHandler = eventHandler;
            this.logger = logger;
        }

        /// <summary>
        /// Reads messages from the pipe until the pipe closes.
        /// </summary>
        public async Task ReadMessagesAsync()
        {
            try
            {
                // One message must fit in 65536 bytes; a longer one ends the connection rather
                // than being read in pieces.
                var buffer = new byte[65536];
                while (true)
                {
                    // WaitAsync is applied as well because a pipe read may not observe the token
                    // once it has started.
                    int bytesRead = await stream.ReadAsync(buffer, 0, buffer.Length, closeCts.Token).WaitAsync(closeCts.Token).ConfigureAwait(false);

                    // Zero bytes means the other end closed the pipe; the loop ends without an
                    // error.
                    if (bytesRead == 0)
                    {
                        logger.LogInformation("Video module closed the connection");
                        return;
                    }

                    // A partial message cannot be parsed, and skipping the rest would leave later
                    // reads out of step, so the whole connection stops.
                    if (!stream.IsMessageComplete)
                    {
                        // Doesn't make much sense to read the rest of the message
                        throw new InvalidDataException($"Received message exceeds {65536} bytes.");
                    }

                    string message = Encoding.UTF8.GetString(buffer, 0, bytesRead);
                    // A bad single message is only logged, so the loop keeps reading the following
                    // ones; an unmatched response (InvalidDataException) ends the connection.
                    try
                    {
                        ProcessMessage(message);
                    }
                    catch (Exception ex) when (ex is not InvalidDataException)
                    {
                        logger.LogError(ex, "Error processing message \"{message}\"", message);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // When we cancel our CancellationTokenSource
            }
            catch (Exception ex)
            {
                logger.LogError(ex, $"Error reading from video module pipe");
            }
        }

        /// <summary>
        /// Writes a command message to the pipe and waits for the response for that message.
        /// </summary>
        public async Task<VideoModuleResponse> SendCommandWithResponseAsync(
            VideoModuleCommand command, IReadOnlyList<string> args, TimeSpan responseTimeout)
        {
            // Task completion source of the response to our command, which we create and then it will be completed when the response arrives
            var completion = new TaskCompletionSource<VideoModuleResponse>(TaskCreationOptions.RunContinuationsAsynchronously);

            // The waiter is queued inside WriteCommandAsync before the bytes go out, so a fast
            // response always finds it.
            Task sendTask = WriteCommandAsync(command, args, completion);
            await sendTask.ConfigureAwait(false);

            try
            {
                // Responses carry only the command name, so they are matched to waiters first in,
                // first out per command.
                return await completion.Task.WaitAsync(responseTimeout).ConfigureAwait(false);
            }
            catch (TimeoutException)
            {
                // We have to forget about the command's response because we abandon a waiting for it, it must not be expected and processed in the next command and response
                if (!completion.TrySetCanceled())
                {
                    // TrySetCanceled fails only when the response arrived in the meantime, so that
                    // result is returned instead of the timeout.
                    return await completion.Task.ConfigureAwait(false);
                }

                logger.LogWarning("No response to command \"{command}\" within {timeout} ms, waiting abandoned", command, (long)responseTimeout.TotalMilliseconds);
                throw;
            }
        }

        /// <summary>
        /// Writes a command message to the pipe without waiting for its response.
        /// Any error will be thrown immediately.
        /// </summary>
        public Task SendCommandWithoutResponseAsync(VideoModuleCommand command, IReadOnlyList<string> args)
        {
            // A null waiter is still queued so that the response to this command keeps its place
            // in the per-command order.
            return WriteCommandAsync(command, args, completion: null);
        }

        /// <summary>
        /// Writes a command message to the pipe. Adds the TaskCompletionSource of the command's response (null if nobody waits) to the pendingResponses.
        /// </summary>
        private async Task WriteCommandAsync(VideoModuleCommand command, IReadOnlyList<string> args, TaskCompletionSource<VideoModuleResponse>? completion)
        {
            // Fields are joined with '|', so an argument that contains '|' is split into extra
            // fields on the other side. Example: GetState with args "a","b" becomes
            // "GetState|a|b".
            string message = String.Join("|", args.Prepend(command.ToString()));
            var bytes = Encoding.UTF8.GetBytes(message);

            if (CanLogCommand(command))
            {
                logger.LogInformation("Sending command \"{message}\"", message);
            }

            try
            {
                // Lock the object so that the pipe doesn't get closed after we check object state and before we write
                Task sendTask;
                // Queueing and starting the write happen under one lock, so the queue order per
                // command matches the order of bytes on the pipe.
                lock (InternalDisposeLockObject)
                {
                    if (IsDisposed)
                    {
                        throw new VideoModuleDisconnectedException("Video module is not connected.");
                    }

                    if (!pendingResponses.TryGetValue(command, out Queue<TaskCompletionSource<VideoModuleResponse>>? queue))
                    {
                        pendingResponses.Add(command, queue = new Queue<TaskCompletionSource<VideoModuleResponse>>());
                    }

                    // Queue the task completion source after all the checks so that if we throw an exception nothing is queued
                    queue.Enqueue(completion);

                    // Only the start of the write is under the lock; the wait for it happens
                    // outside so the lock is not held across I/O.
                    sendTask = stream.WriteAsync(bytes, 0, bytes.Length);
                }

                await sendTask.WaitAsync(closeCts.Token).ConfigureAwait(false);
            }
            catch (Exception ex) when (ex is not VideoModuleDisconnectedException)
            {
                // Cancellation is not an error, it is normal behavior
                if (ex is not OperationCanceledException)
                {
                    logger.LogError(ex, "Error writing command \"{command}\" to video module pipe", command);
                }

                // All potential exceptions basically say that the pipe is closed and we can't send any commands, so that's how we unify them
                throw new VideoModuleDisconnectedException($"Failed to send command '{command}' to video module.", ex);
            }
        }

        /// <summary>
        /// Processes a message (either a response or an event) sent from the video module.
        /// </summary>
        private void ProcessMessage(string message)
        {
            // Layout is kind|name|fields..., e.g. "response|GetState|ok|1" gives command GetState
            // and fields ["ok","1"].
            string[] fields = message.Split('|');

            if (fields.Length < 2)
            {
                // Doesn't make any sense to read the rest of the message if it doesn't have a message kind and a name
                throw new FormatException("Message contains less than two fields.");
            }

            switch (fields[0])
            {
                case "response":
                    if (!Enum.TryParse(fields[1], out VideoModuleCommand responseCommand))
                    {
                        throw new FormatException("Unknown command name in response.");
                    }

                    if (CanLogCommand(responseCommand))
                    {
                        logger.LogInformation("Received response \"{message}\"", message);
                    }
                    // The segment skips kind and name; for exactly two fields it is empty, which
                    // VideoModuleResponse rejects.
                    ProcessResponse(responseCommand, new ArraySegment<string>(fields, 2, fields.Length - 2));
                    break;
                case "event":
                    if (!Enum.TryParse(fields[1], out VideoModuleEvent incomingEvent))
                    {
                        throw new FormatException("Unknown event name.");
                    }

                    if (CanLogEvent(incomingEvent))
                    {
                        logger.LogInformation("Received event \"{message}\"", message);
                    }
                    eventHandler(incomingEvent, new ArraySegment<string>(fields, 2, fields.Length - 2));
                    break;
                default:
                    throw new FormatException("Unknown message kind.");
            }
        }

        private void ProcessResponse(VideoModuleCommand command, IReadOnlyList<string> fields)
        {
            TaskCompletionSource<VideoModuleResponse>? completion;

            // Lock the object so that the pendingResponses dictionary isn't cleared when we use it
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                {
                    return;
                }

                // An unmatched response means the order on both sides no longer agrees, so the
                // exception ends the read loop and the connection.
                if (!pendingResponses.TryGetValue(command, out Queue<TaskCompletionSource<VideoModuleResponse>>? queue) ||
                    queue.Count == 0)
                {
                    // Response doesn't match any sent command, we can't really recover from this
                    // (we can't guarantee that the response will reach the right waiter), so we terminate the connection
                    throw new InvalidDataException("Response does not match any sent command.");
                }

                // The waiter is dequeued before parsing, so a malformed response still uses up its
                // slot and keeps later responses matched.
                completion = queue.Dequeue();
            }

            // Completion happens outside the lock so waiter continuations never run while it is
            // held.
            VideoModuleResponse response;
            try
            {
                response = new VideoModuleResponse(command, fields);
            }
            catch (Exception ex)
            {
                // Any error in the response is published to the waiter, if any
                completion?.TrySetException(ex);
                throw;
            }

            // TrySetResult fails when the waiter already timed out and cancelled.
            if (completion != null && completion.TrySetResult(response))
            {
                // Response delivered and nothing further to do
                return;
            }

            if (completion != null)
            {
                // The waiter no longer wants the response, but it arrived after all. Drop it
                logger.LogWarning("Late response to command \"{command}\" received after waiting was abandoned, dropped", command);
            }

            // Errors are logged here only when no waiter receives the response to check it.
            if (response.IsError)
            {
                // Log error in command's response where the response can't be checked
                logger.LogWarning("Command \"{command}\" failed with code {errorCode}: {errorText}", command, response.ErrorCode, response.ErrorText);
            }
        }

        // Frame requests are frequent, so they aren't logged
        private static bool CanLogCommand(VideoModuleCommand command)
        {
            return command != VideoModuleCommand.captureGetFrame;
        }

        // Progress updates and audio levels are frequent, so they aren't logged
        private static bool CanLogEvent(VideoModuleEvent eventKind)
        {
            return !eventKind.In(VideoModuleEvent.recordingProgress, VideoModuleEvent.audioLevel);
        }

        /// <summary>
        /// Cancels processing of this connection; the reading then ends and the accept loop, which
        /// owns the pipe, closes it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Runs under the dispose lock, so no write can queue a waiter and no response can
            // dequeue one while the waiters are failed.
            if (disposing)
            {
                closeCts.Cancel();

                // Disconnect error for all pending commands without responses at once
                var disconnectException = new VideoModuleDisconnectedException("Video module disconnected before responding to the command.");
                foreach (var completion in pendingResponses.Values.SelectMany(x => x))
                {
                    // Null entries belong to commands sent without waiting for a response.
                    completion?.TrySetException(disconnectException);
                }

                closedTcs.TrySetResult(null);
            }
        }
    }
}
