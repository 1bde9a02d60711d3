/*
 * Forwards a parsed command-line request to an instance that is already running. Each action maps
 * to a text command, which is written as one line into that instance's named pipe.
 */
using System;
using System.IO;
using System.IO.Pipes;

namespace VelreTix.UseCases
{
    internal class ProcessCommandLineCommandUseCase
    {
        private readonly string pipeName;
        private readonly SkrCommandLineArgument argument;

        public ProcessCommandLineCommandUseCase(string pipeName, SkrCommandLineArgument argument)
        {
            this.pipeName = pipeName;
            this.argument = argument;
        }

        internal void Execute()
        {
            switch (argument.Action)
            {
                case SkrCommandLineArgument.CommandLineAction.MakeScreenshot:
                    SendCommand("cmd_make_region_screenshot");
                    break;
                case SkrCommandLineArgument.CommandLineAction.UploadFile:
                    // A missing or empty path sends nothing, so no upload command with an empty
                    // argument is sent.
                    if (!string.IsNullOrEmpty(argument.Argument))
                    {
                        // The path follows a ';' on the same line, for example
                        // "cmd_upload_file;C:\a.png".
                        SendCommand($"cmd_upload_file;{argument.Argument}");
                    }
                    break;
                case SkrCommandLineArgument.CommandLineAction.MakeVideo:
                    SendCommand("cmd_make_video");
                    break;
                case SkrCommandLineArgument.CommandLineAction.CloseFirstInstance:
                    SendCommand("cmd_exit");
                    break;
                case SkrCommandLineArgument.CommandLineAction.Default:
                    SendCommand("cmd_show_window");
                    break;
                default:
                    break;
            }
        }

        private void SendCommand(string command)
        {
            using (var pipeClient = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
            {
                // Waits up to 5000 ms for the pipe server; if none answers, the TimeoutException
                // propagates to the caller.
                pipeClient.Connect(5000);

                // Disposing the writer flushes the line before the pipe closes.
                using (var writer = new StreamWriter(pipeClient))
                {
                    writer.WriteLine(command);
                }
            }
        }
    }
}
