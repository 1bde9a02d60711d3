/*
 * Entry point that wires up logging and then runs two concurrent loops until either finishes. One
 * is a named-pipe listener that parses incoming commands with CommandFactory and puts them on a
 * shared CommandQueue. The other is an executor that takes commands from that queue. When one task
 * ends, the shared token source is cancelled so the other stops, and both are awaited.
 * Cancellation ends with the graceful-exit log. Any other exception is logged as critical and the
 * method returns without that message.
 */
using System;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using AudioCapture;
using FFmpeg;
using Microsoft.Extensions.Logging;
using NLog.Extensions.Logging;
using ScreenRecorder.Commands;

namespace ScreenRecorder
{
    public static class Program
    {
        private const string StartStopLogSeparator = "====================";


        [STAThread]
        public static async Task Main()
        {
            var loggerFactory = LoggerFactory.Create(builder =>
            {
                builder.AddNLog();
            });
            ILogger logger = loggerFactory.CreateLogger(typeof(Program).FullName);

            // The empty entry visually separates consecutive runs in the same log.
            logger.LogInformation("");
            logger.LogInformation(StartStopLogSeparator + " Video module started " + StartStopLogSeparator);

            try
            {
                string version = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion;
                logger.LogInformation("Solvivio version {version}", version);

                // Raises the thread pool's minimum worker and I/O completion thread counts to 20
                // each, so bursts of blocking work start without the pool's gradual thread
                // injection.
                ThreadPool.SetMinThreads(20, 20);

                FFmpegHelpers.SetupLogging(loggerFactory.CreateLogger("FFmpeg"));
                AudioDeviceEnumerator.LogAllAudioDevices(loggerFactory.CreateLogger(typeof(AudioDeviceEnumerator)));

                var commandQueue = new CommandQueue();
                var commandFactory = new CommandFactory();

                using var cts = new CancellationTokenSource();

                var commandListenerLogger = loggerFactory.CreateLogger<NamedPipeClient>();
                var commandListener = new NamedPipeClient(commandQueue, commandFactory, commandListenerLogger);
                // Appending the current Windows user's security identifier gives each user account
                // its own pipe name.
                string pipeName = "SolvivioVideoModulePipe_" + WindowsIdentity.GetCurrent().User;
                var commandListenerTask = commandListener.RunAsync(pipeName, cts.Token);

                var commandExecutor = new CommandExecutor(commandQueue, loggerFactory);
                var commandExecutorTask = commandExecutor.RunAsync(cts.Token);

                var tasks = new Task[2] {
                    commandListenerTask,
                    commandExecutorTask
                };

                // Waits for whichever loop ends first. Cancelling afterwards makes the other loop
                // stop, so the listener and executor always shut down together.
                await Task.WhenAny(tasks);
                cts.Cancel();
                // WhenAll rethrows a failure from either task, so an error in the first task to
                // finish still reaches the catch blocks below.
                await Task.WhenAll(tasks);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                logger.LogCritical(ex, StartStopLogSeparator + " Video module exited due to error " + StartStopLogSeparator);
                return;
            }

            logger.LogInformation(StartStopLogSeparator + " Video module gracefully exited " + StartStopLogSeparator);
        }
    }
}
