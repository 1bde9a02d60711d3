using System;

namespace Common
{
    /// <summary>
    /// Carries the name of the DirectX call that failed, with the error for its HRESULT as the
    /// inner exception.
    /// </summary>
    public class DirectXException : Exception
    {
        public DirectXException(string message, Exception? inner = null)
            : base(message, inner)
        {
        }
    }
}
