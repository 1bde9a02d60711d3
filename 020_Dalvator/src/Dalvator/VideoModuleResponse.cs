using System;
using System.Collections.Generic;
using System.Linq;
using VideoModuleContract;

namespace Dalvator
{
    /// <summary>
    /// Structure that holds a parsed response to command sent to the video module.
    /// </summary>
    internal sealed class VideoModuleResponse
    {
        /// <summary>
        /// The command to which the response is.
        /// </summary>
        public VideoModuleCommand Command { get; }
        /// <summary>
        /// Status of result.
        /// </summary>
        public string Status { get; }
        /// <summary>
        /// Values that the video module answered with, in the original order.
        /// </summary>
        public IReadOnlyList<string> Values { get; }
        /// <summary>
        /// Indicates whether the command failed.
        /// </summary>
        public bool IsError => Status == "error";
        /// <summary>
        /// Code of failure if IsError is true (see also ErrorText).
        /// </summary>
        public ErrorCode ErrorCode { get; }
        /// <summary>
        /// Detail information about error if IsError is true.
        /// </summary>
        public string ErrorText { get; }

        /// <summary>
        /// Fields start with the status; for "error" the next is the code and the rest is the text,
        /// e.g. ["error","5","a","b"] gives text "a|b".
        /// </summary>
        public VideoModuleResponse(VideoModuleCommand command, IReadOnlyList<string> fields)
        {
            if (fields.Count == 0)
            {
                throw new FormatException("Response does not contain status.");
            }

            Command = command;
            Status = fields[0];

            if (!IsError)
            {
                // Values are copied to an array so they no longer depend on the message's field
                // array.
                Values = fields.Skip(1).ToArray();
                return;
            }

            if (fields.Count < 2)
            {
                throw new FormatException("Error response does not contain error code.");
            }

            // Error responses carry no values, only code and text.
            Values = Array.Empty<string>();

            var reader = new VideoModuleProtocolReader(new[] { fields[1] }, 1);
            ErrorCode = reader.ReadEnum(Array.Empty<ErrorCode>());
            // Text fields are joined back with '|' because the message split on it.
            ErrorText = String.Join("|", fields.Skip(2));
        }

        /// <summary>
        /// Throws VideoModuleCommandException on error response and throws FormatException if the response doesn't contain any of the expected statuses.
        /// </summary>
        public void EnsureStatus(params string[] expectedStatuses)
        {
            // An error response is always thrown as a command exception, whatever statuses are
            // expected.
            if (IsError)
            {
                throw new VideoModuleCommandException(Command, ErrorCode, ErrorText);
            }
            else if (!expectedStatuses.Contains(Status))
            {
                throw new FormatException($"Unexpected status of response to video module command '{Command}': {Status}.");
            }
        }
    }
}
