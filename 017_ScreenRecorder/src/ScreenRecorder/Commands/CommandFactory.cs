/*
 * Turns a command name and its argument list into a command object. The eight argument-less
 * commands are built inline. Start, screenshot, captureStart and captureGetFrame get the whole
 * argument list, and their constructors check it. Errors come out as exceptions. Null inputs give
 * ArgumentNullException. A bad count or an unknown name gives FormatException, so a caller can
 * tell a malformed request from a programming error.
 */
using System;
using System.Collections.Generic;

namespace ScreenRecorder.Commands
{
    /// <summary>
    /// Maps a command name, matched case-sensitively, to a command object. Argument-less commands
    /// reject any arguments, and start, screenshot, captureStart and captureGetFrame check their own.
    /// </summary>
    public class CommandFactory
    {
        /// <summary>
        /// Both inputs are checked before the switch, so a null argument list is reported as null
        /// even when the name is unknown. An empty list is valid for every argument-less command.
        /// </summary>
        public ICommand CreateCommand(string commandName, IReadOnlyList<string> commandArgs)
        {
            if (commandName == null)
            {
                throw new ArgumentNullException(nameof(commandName));
            }

            if (commandArgs == null)
            {
                throw new ArgumentNullException(nameof(commandArgs));
            }

            // Matching uses C# string equality, so "Start" or "TOGGLEPAUSE" fall through to the
            // default branch.
            switch (commandName)
            {
                case "start":
                    return new StartCommand(commandArgs);
                case "stop":
                    // The count is checked before the object is created, so "stop" with one
                    // argument throws instead of silently ignoring the argument.
                    if (commandArgs.Count > 0)
                    {
                        throw new FormatException($"Invalid number of arguments: required 0, received {commandArgs.Count}.");
                    }
                    return new StopCommand();
                case "cancel":
                    if (commandArgs.Count > 0)
                    {
                        throw new FormatException($"Invalid number of arguments: required 0, received {commandArgs.Count}.");
                    }
                    return new CancelCommand();
                case "pause":
                    if (commandArgs.Count > 0)
                    {
                        throw new FormatException($"Invalid number of arguments: required 0, received {commandArgs.Count}.");
                    }
                    return new PauseCommand();
                case "resume":
                    if (commandArgs.Count > 0)
                    {
                        throw new FormatException($"Invalid number of arguments: required 0, received {commandArgs.Count}.");
                    }
                    return new ResumeCommand();
                case "togglePause":
                    if (commandArgs.Count > 0)
                    {
                        throw new FormatException($"Invalid number of arguments: required 0, received {commandArgs.Count}.");
                    }
                    return new TogglePauseCommand();
                case "screenshot":
                    return new ScreenshotCommand(commandArgs);
                case "captureStart":
                    return new CaptureStartCommand(commandArgs);
                case "captureStop":
                    if (commandArgs.Count > 0)
                    {
                        throw new FormatException($"Invalid number of arguments: required 0, received {commandArgs.Count}.");
                    }
                    return new CaptureStopCommand();
                case "captureGetFrame":
                    return new CaptureGetFrameCommand(commandArgs);
                case "terminate":
                    if (commandArgs.Count > 0)
                    {
                        throw new FormatException($"Invalid number of arguments: required 0, received {commandArgs.Count}.");
                    }
                    return new TerminateCommand();
                // The message leaves out the received name, so callers that need it must attach it
                // themselves.
                default:
                    throw new FormatException($"Unknown command.");
            }
        }
    }
}
