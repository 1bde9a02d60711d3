/*
 * Wraps a failure in an ErrorCode value; the enum name becomes the exception message and the
 * original exception is kept as inner.
 */
using System;

namespace ScreenRecorderCommon
{
    public class ErrorCodeException : Exception
    {
        public ErrorCode ErrorCode { get; }

        public ErrorCodeException(ErrorCode errorCode, Exception inner) :
            base(errorCode.ToString(), inner)
        {
            ErrorCode = errorCode;
        }
    }

    public enum ErrorCode
    {
        General,
        DuplicateOutputUnsupported,
        MicrophoneAccessDenied
    }
}
