/*
 * Launches the video module executable and tracks its lifetime. The constructor checks that the
 * file exists and that its product version equals the expected one, then starts it through the
 * shell and caches its PID. Exited completes when the exit event fires or when the object is
 * disposed, so waiters are released either way. Kill and the exit handler check the disposed state
 * under the inherited dispose lock before touching the Process.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Common;
using Microsoft.Extensions.Logging;

namespace Dalvator
{
    [AnyThread]
    internal sealed class VideoModuleProcess : SafeDisposable
    {
        private readonly ILogger logger;
        private readonly Process process;
        /// <summary>
        /// Continuations run asynchronously, so awaiters don't run inline on the exit-event thread
        /// or inside Dispose.
        /// </summary>
        private readonly TaskCompletionSource<object?> exitedTcs =
            new TaskCompletionSource<object?>(TaskCreationOptions.RunContinuationsAsynchronously);

        public int Id { get; }
        // This Task is completed when the process exits
        public Task Exited => exitedTcs.Task;

        public VideoModuleProcess(string executablePath, Version expectedVersion, ILogger<VideoModuleProcess> logger)
        {
            this.logger = logger;

            VerifyExecutable(executablePath, expectedVersion);

            process = new Process()
            {
                StartInfo = new ProcessStartInfo(executablePath)
                {
                    WorkingDirectory = Path.GetDirectoryName(executablePath)!,
                    // Starts the process through the shell, so that elevation requested in its manifest can take place
                    UseShellExecute = true,
                    // Hide the process window in normal circumstances (and potentially use it in case of trouble)
                    WindowStyle = Debugger.IsAttached ? ProcessWindowStyle.Normal : ProcessWindowStyle.Hidden
                },
                EnableRaisingEvents = true
            };
            // Subscribed before Start so an exit right after launch still completes Exited;
            // EnableRaisingEvents above is what makes the event fire.
            process.Exited += Process_Exited;

            try
            {
                process.Start();
                Id = process.Id;
            }
            catch (Exception ex)
            {
                if (ex is Win32Exception win32ex)
                {
                    logger.LogError(ex, "Failed to start video module process: system error code {errorCode} (0x{errorCodeHex:X8})",
                        win32ex.NativeErrorCode, win32ex.NativeErrorCode);
                }
                else
                {
                    logger.LogError(ex, "Failed to start video module process");
                }
                // The caller gets no object when the constructor throws, so the Process is
                // disposed here.
                process.Dispose();
                throw;
            }

            logger.LogInformation("Video module process started, PID {processId}", Id);
        }

        /// <summary>
        /// Forcefully kills the process.
        /// </summary>
        public void Kill()
        {
            lock (InternalDisposeLockObject)
            {
                // Exited is also completed by Dispose, so this covers both a finished and a
                // disposed process.
                if (IsDisposed || Exited.IsCompleted)
                {
                    // Nothing to kill
                    return;
                }

                try
                {
                    logger.LogWarning("Killing video module process, PID {processId}", Id);
                    process.Kill();
                }
                catch (Exception ex)
                {
                    logger.LogWarning(ex, "Failed to kill video module process, PID {processId}", Id);
                    // Returns without waiting, since after a failed kill Exited may never
                    // complete.
                    return;
                }
            }

            // Wait for the process to end
            Exited.Wait();
        }

        /// <summary>
        /// Verifies that the executable exists and that its version matches the expected one.
        /// </summary>
        private void VerifyExecutable(string executablePath, Version expectedVersion)
        {
            var exe = new FileInfo(executablePath);

            if (!exe.Exists)
            {
                // Reports whether the directory exists, to tell a missing folder from a missing
                // file.
                throw new FileNotFoundException($"Video module executable does not exist (directory exists: {exe.Directory.Exists}).", executablePath);
            }

            string version = FileVersionInfo.GetVersionInfo(executablePath).ProductVersion;
            // Exact Version equality: product version '1.2.3' parses to a Version without a
            // revision and does not equal an expected 1.2.3.0. A null or unparsable product
            // version also fails.
            if (!Version.TryParse(version, out Version? exePacketVersion) || exePacketVersion != expectedVersion)
            {
                throw new InvalidOperationException($"Video module executable version '{version}' does not match application version {expectedVersion}.");
            }

            logger.LogInformation("Starting video module process");
        }

        private void Process_Exited(object? sender, EventArgs e)
        {
            lock (InternalDisposeLockObject)
            {
                // ExitCode is read only while not disposed, because Dispose disposes the Process.
                if (!IsDisposed)
                {
                    logger.LogInformation("Video module process exited, PID {processId}: exit code {exitCode} (0x{exitCodeHex:X8})",
                        Id, process.ExitCode, process.ExitCode);
                }
            }

            // Outside the lock; TrySetResult is harmless if Dispose already completed the task.
            exitedTcs.TrySetResult(null);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Change the task only after we unsubscribe from the event so that the event is not fired into disposed exitedTcs
                process.Exited -= Process_Exited;
                process.Dispose();

                // Disposing the Process object does not end the process, so Exited is completed
                // here to release anyone still waiting, including Kill.
                exitedTcs.TrySetResult(null);
            }
        }
    }
}
