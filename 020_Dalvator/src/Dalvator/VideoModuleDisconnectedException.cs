/*
 * Signals a command that failed because the video module connection was gone.
 */
using System;

namespace Dalvator
{
    public class VideoModuleDisconnectedException : Exception
    {
        public VideoModuleDisconnectedException(string message, Exception? inner = null) : base(message, inner)
        {
        }
    }
}
