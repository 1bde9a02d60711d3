/*
 * Base of every message written back over the protocol. Subclasses must supply ToString as the
 * wire text, and the two helpers turn any exception into an error code and a message.
 */
using System;
using VideoModuleContract;

namespace VideoModule.OutgoingMessages
{
    internal abstract class OutgoingMessage
    {
        public abstract override string ToString();

        protected static ErrorCode GetErrorCode(Exception ex)
        {
            // A flattened AggregateException contributes its first inner exception, so a failure
            // wrapped by tasks is reported by its underlying cause.
            if (ex is AggregateException aggregateEx)
                ex = aggregateEx.Flatten().InnerException!;

            var exception = ex as ErrorCodeException;

            return exception == null ? ErrorCode.General : exception.ErrorCode;
        }

        protected static string GetExceptionMessage(Exception ex)
        {
            if (ex is AggregateException aggregateEx)
                ex = aggregateEx.Flatten().InnerException!;

            var exception = ex as ErrorCodeException;

            // For an ErrorCodeException, the text comes from its inner exception rather than the
            // wrapper; without an inner exception, the result is null.
            return exception == null ? ex.Message : exception.InnerException?.Message!;
        }
    }
}
