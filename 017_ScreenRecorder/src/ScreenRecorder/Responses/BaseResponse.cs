/*
 * Base for command replies serialized as pipe-separated text. A successful reply ends with
 * SuccessfulStatus, for example "response|stop|ok". A failed reply becomes
 * "response|stop|error|<code>|<message>". AggregateExceptions are unwrapped to their first inner
 * exception. ErrorCodeException supplies its own code and its inner exception's message. Any other
 * exception maps to UnexpectedError with its own message.
 */
using System;
using ScreenRecorderCommon;

namespace ScreenRecorder.Responses
{
    public abstract class BaseResponse : IResponse
    {
        public abstract string Name { get; }

        public Exception Exception { get; }
        
        public virtual string SuccessfulStatus => "ok";


        public BaseResponse(Exception exception = null)
        {
            Exception = exception;
        }


        public override string ToString()
        {
            return $"response|{Name}|"
                + (Exception == null ? SuccessfulStatus : $"error|{GetErrorCode(Exception)}|{GetExceptionMessage(Exception)}");
        }


        private static ErrorCode GetErrorCode(Exception ex)
        {
            if (ex is AggregateException aggregateEx)
            {
                ex = aggregateEx.Flatten().InnerException;
            }

            if (!(ex is ErrorCodeException ecEx))
            {
                return ErrorCode.UnexpectedError;
            }

            return ecEx.ErrorCode;
        }


        private static string GetExceptionMessage(Exception ex)
        {
            if (ex is AggregateException aggregateEx)
            {
                ex = aggregateEx.Flatten().InnerException;
            }

            if (!(ex is ErrorCodeException ecEx))
            {
                return ex.Message;
            }

            // The message comes from the wrapped inner exception. If there is none, the message
            // part is null and prints as empty, for example "response|start|error|<code>|".
            return ecEx.InnerException?.Message;
        }
    }
}
