/*
 * Exception for failed Windows API calls, carrying the underlying error as its inner exception.
 */
using System;

namespace Common
{
    public class WinApiException
        :
        Exception
    {
        public WinApiException(string message, Exception? inner = null)
            : base(message, inner)
        {
        }
    }
}
