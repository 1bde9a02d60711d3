/*
 * Wraps an inner exception with an ErrorCode and uses the code's member name as the exception
 * message.
 */
using System;


namespace VideoModuleContract
{
    public class ErrorCodeException : Exception
    {
        public ErrorCode ErrorCode { get; }

        public ErrorCodeException(ErrorCode errorCode, Exception inner)
            : base(errorCode.ToString(), inner)
        {
            ErrorCode = errorCode;
        }
    }
}
