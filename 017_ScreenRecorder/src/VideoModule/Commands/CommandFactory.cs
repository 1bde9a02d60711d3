/*
 * Maps a protocol command name and its argument list to a typed Command. Names that carry a
 * payload get a dedicated subclass whose constructor parses the arguments in order. Argument-free
 * names such as stop, cancel and terminate first pass their list through EnsureNoValues and then
 * become a plain Command holding only the kind.
 */
using System;
using System.Collections.Generic;
using AudioDevices;
using VideoModuleContract;

namespace VideoModule.Commands
{
    /// <summary>
    /// Parses command names and arguments.
    /// </summary>
    internal class CommandFactory
    {
        public Command CreateCommand(string commandName, IReadOnlyList<string> commandArgs)
        {
            // A null name or list is a caller error and throws ArgumentNullException, unlike an
            // unknown name, which throws FormatException below.
            if (commandName == null) throw new ArgumentNullException(nameof(commandName));
            if (commandArgs == null) throw new ArgumentNullException(nameof(commandArgs));

            // String switch matching is ordinal and case-sensitive, so "Start" or " start" falls
            // through to the default branch.
            switch (commandName)
            {
                case "start":
                    return new StartCommand(commandArgs);
                case "stop":
                    VideoModuleProtocolReader.EnsureNoValues(commandArgs);
                    return new Command(VideoModuleCommand.stop);
                case "cancel":
                    VideoModuleProtocolReader.EnsureNoValues(commandArgs);
                    return new Command(VideoModuleCommand.cancel);
                case "togglePause":
                    VideoModuleProtocolReader.EnsureNoValues(commandArgs);
                    return new Command(VideoModuleCommand.togglePause);
                case "setAudioDevice":
                    return new SetAudioDeviceCommand(commandArgs);
                case "audioLevelStart":
                    return new AudioLevelStartCommand(commandArgs);
                case "audioLevelStop":
                    VideoModuleProtocolReader.EnsureNoValues(commandArgs);
                    return new Command(VideoModuleCommand.audioLevelStop);
                case "screenshot":
                    return new ScreenshotCommand(commandArgs);
                case "captureStart":
                    return new CaptureStartCommand(commandArgs);
                case "captureStop":
                    VideoModuleProtocolReader.EnsureNoValues(commandArgs);
                    return new Command(VideoModuleCommand.captureStop);
                case "captureGetFrame":
                    return new CaptureGetFrameCommand(commandArgs);
                case "terminate":
                    VideoModuleProtocolReader.EnsureNoValues(commandArgs);
                    return new Command(VideoModuleCommand.terminate);
                // Any name not listed, including an empty string, ends here with a generic message
                // that does not repeat the name.
                default:
                    throw new FormatException("Unknown command.");
            }
        }
    }
}
