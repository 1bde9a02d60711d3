/*
 * Base for a helper executable that the app starts and tracks as one child process. StartProcess
 * launches ProcessPath only when no tracked process is still alive. IsProcessRunning drops the
 * reference once the process has exited. Both Dispose and the host's ProcessExit event kill a live
 * child, and the _disposing flag turns later starts into no-ops and silences the unexpected-exit
 * log during shutdown.
 */
using VelreTix.UseCases;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace VelreTix.SkrChildApp
{
    public abstract class ChildProcessBase : IChildProcess, IDisposable
    {
        private Process _process;
        private bool _disposing;

        public abstract string ProcessName { get; }
        public abstract string ProcessPath { get; }

        protected ChildProcessBase()
        {
            // Subscribing here kills the child when the host process exits, even if Dispose is
            // never called.
            AppDomain.CurrentDomain.ProcessExit += OnProcessExit;
        }

        public void StartProcess()
        {
            if (_disposing)
            {
                return;
            }
            if (IsProcessRunning())
            {
                return;
            }
            // The working directory is the executable's own folder, so relative paths in the child
            // resolve against that folder.
            _process = new()
            {
                StartInfo = new(ProcessPath)
                {
                    WorkingDirectory = Path.GetDirectoryName(ProcessPath),
                },
                EnableRaisingEvents = true,
            };
            if (!Debugger.IsAttached)
            {
                _process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            }
            _process.Exited += OnProcessExited;
            try
            {
                if (!_process.Start())
                {
                    AppLogger.Logger.Warn($"{ProcessName} start have returned false.");
                }
            }
            catch (Exception e)
            {
                AppLogger.Logger.Error($"Failed to start slave process {ProcessName}: {e.Message}");
                // Clearing the reference lets a later StartProcess try again instead of treating
                // the failed process as tracked.
                _process = null;
                throw e;
            }
        }

        private void OnProcessExited(object sender, EventArgs e)
        {
            if (_disposing) { return; }
            AppLogger.Logger.Error($"{ProcessName} has been unexpactedly exited.");
        }

        private void OnProcessExit(object sender, EventArgs e)
        {
            if (IsProcessRunning())
            {
                _process.Kill();
                _process = null;
            }
        }

        public void Dispose()
        {
            // Set before killing, so the Exited handler that fires for the kill skips its error
            // log.
            _disposing = true;
            if (IsProcessRunning())
            {
                _process.Kill();
                _process = null;
            }
        }

        private bool IsProcessRunning()
        {
            if (_process != null)
            {
                //https://learn.microsoft.com/en-us/dotnet/api/system.diagnostics.process.hasexited?view=net-6.0
                try
                {
                    if (!_process.HasExited)
                    {
                        return true;
                    }
                }
                catch (Exception e)
                {
                    AppLogger.Logger.Warn($"IsProcessRunning: Process HasExited thrown: {e.Message}");
                }
                // Reached when the process has exited or HasExited threw; the reference is dropped
                // either way, so the next StartProcess creates a fresh process.
                _process = null;
            }
            return false;
        }
    }
}
