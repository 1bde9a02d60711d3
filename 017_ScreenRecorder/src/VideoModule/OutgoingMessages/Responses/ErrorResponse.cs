using System;
using VideoModuleContract;

namespace VideoModule.OutgoingMessages.Responses
{
    /// <summary>
    /// Message describing an error that has nothing in particular to do with commands.
    /// </summary>
    internal class ErrorResponse : OutgoingMessage
    {
        public string CommandName { get; }

        public Exception Exception { get; }

        public ErrorResponse(string commandName, Exception exception)
        {
            CommandName = commandName;
            Exception = exception;
        }

        /// <summary>
        /// Format: response|name|error|code|message. The name is the raw text from the host,
        /// because the command could not be parsed.
        /// </summary>
        public override string ToString()
        {
            return $"response|{CommandName}|error|" +
                $"{VideoModuleProtocolFormatter.FormatEnum(GetErrorCode(Exception))}|{GetExceptionMessage(Exception)}";
        }
    }
}
