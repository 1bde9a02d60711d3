/*
 * Formats a command response as "response", then the formatted command kind, then either the
 * subclass's success status or "error" followed by the error code and message.
 */
using System;
using VideoModuleContract;

namespace VideoModule.OutgoingMessages.Responses
{
    internal class Response : OutgoingMessage
    {
        public VideoModuleCommand Kind { get; }

        public Exception? Exception { get; }

        public virtual string SuccessfulStatus => "ok";

        public Response(VideoModuleCommand kind, Exception? exception = null)
        {
            Kind = kind;
            Exception = exception;
        }

        public override string ToString()
        {
            // A non-null Exception always takes precedence over SuccessfulStatus, giving
            // response|<kind>|error|<code>|<message>; subclasses change only the success text.
            return $"response|{VideoModuleProtocolFormatter.FormatEnum(Kind)}|" +
                (Exception == null ? SuccessfulStatus : $"error|{VideoModuleProtocolFormatter.FormatEnum(GetErrorCode(Exception))}|{GetExceptionMessage(Exception)}");
            
        }
    }
}
