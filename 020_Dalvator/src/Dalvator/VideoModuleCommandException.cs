using System;
using VideoModuleContract;

namespace Dalvator
{
    /// <summary>
    /// Exception that occurs on error response to command sent to video module.
    /// </summary>
    public class VideoModuleCommandException : Exception
    {
        /// <summary>
        /// The command whose response reported the error.
        /// </summary>
        public VideoModuleCommand Command { get; }
        public ErrorCode ErrorCode { get; }

        public VideoModuleCommandException(VideoModuleCommand command, ErrorCode errorCode, string errorText) :
            base($"Video module command '{command}' failed with code {errorCode}: {errorText}")
        {
            Command = command;
            ErrorCode = errorCode;
        }
    }
}
