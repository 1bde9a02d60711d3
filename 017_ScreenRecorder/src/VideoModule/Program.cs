/*
 * Hosts the video module process. It configures NLog-backed logging tagged with the app name and
 * version, then runs a named-pipe client and a command executor that share one MessageChannel.
 * Both run under one cancellation source. When either task ends, the other is cancelled and
 * awaited. Failures are logged as critical rather than rethrown, and a closing separator line is
 * always logged.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using FFmpeg;
using Logging;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using NLog;
using NLog.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using LogLevel = Microsoft.Extensions.Logging.LogLevel;
using LogManager = NLog.LogManager;

namespace VideoModule
{
    internal static class Program
    {
        private const string StartStopLogSeparator = "====================";

        [STAThread]
        public static async Task Main()
        {
            var appName = "Skrinshoter";

            // Configure GlobalDiagnosticsContext before creating a logger.
            var productVersion = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyInformationalVersionAttribute>()!.InformationalVersion!;
            GlobalDiagnosticsContext.Set("AppFolderName", appName);
            GlobalDiagnosticsContext.Set("AppVersion", productVersion);
            LogManager.Setup().SetupExtensions(extensions =>
            {
                // Can be also done by configuration file, but doing in code for now.
                extensions.RegisterLayoutRenderers();
            });

            var loggerFactory = Microsoft.Extensions.Logging.LoggerFactory.Create(builder =>
            {
                builder.AddNLog();
            });
            var logger = loggerFactory.CreateLogger(typeof(Program).FullName!);

            logger.LogInformation("");
            logger.LogInformation("{separator} Video module for {appName} {version} started {separator}", StartStopLogSeparator, appName, productVersion, StartStopLogSeparator);

            // This handler covers exceptions escaping other threads, which the try block below
            // cannot catch. It only logs, and the runtime still terminates the process.
            AppDomain.CurrentDomain.UnhandledException += (s, e) =>
            {
                logger.LogCritical(e.ExceptionObject as Exception, "Unhandled exception on background thread.");
            };

            try
            {
                // Raises the pool's minimum worker and I/O threads to 20, so many concurrently
                // blocking tasks get threads without waiting for gradual thread injection.
                ThreadPool.SetMinThreads(20, 20);

                FFmpegHelpers.SetupLogging(loggerFactory.CreateLogger(nameof(FFmpeg)));

                var messageChannel = new MessageChannel();
                var client = new NamedPipeClient(messageChannel, new(), loggerFactory.CreateLogger<NamedPipeClient>());
                var executor = new CommandExecutor(messageChannel, loggerFactory);

                using var cts = new CancellationTokenSource();
                var tasks = new Task[]
                {
                    client.RunAsync(VideoModuleContract.VideoModuleProtocol.GetPipeName(appName), cts.Token),
                    executor.RunAsync(cts.Token)
                };
                // WhenAny returns as soon as either loop ends, by completion or by fault.
                // Cancelling then stops the other loop. WhenAll rethrows a fault into the catch
                // blocks below, where cancellation is swallowed.
                await Task.WhenAny(tasks);
                cts.Cancel();
                await Task.WhenAll(tasks);
            }
            catch (OperationCanceledException) { }
            catch (Exception e)
            {
                // Any other exception is only logged, so Main still returns normally after the
                // exit line in finally.
                logger.LogCritical(e, "Unhandled exception.");
            }
            finally
            {
                logger.LogInformation("{separator} Video module for {appName} {version} exited {separator}", StartStopLogSeparator, appName, productVersion, StartStopLogSeparator);
            }
        }
    }
}
