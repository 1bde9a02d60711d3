/*
 * Reply to togglePause that reports the resulting pause state. A successful reply appends it, for
 * example "response|togglePause|ok|True". The error constructor requires a non-null exception, so
 * success always uses the bool constructor and errors carry no state suffix.
 */
using System;

namespace ScreenRecorder.Responses
{
    public class TogglePauseResponse : BaseResponse
    {
        public override string Name => "togglePause";

        public bool Paused { get; }


        public TogglePauseResponse(bool paused) : base(null)
        {
            Paused = paused;
        }


        public TogglePauseResponse(Exception exception) : base(exception)
        {
            if (exception == null)
            {
                throw new ArgumentNullException(nameof(exception));
            }
        }


        public override string ToString()
            => base.ToString() + (Exception == null ? "|" + Paused.ToString() : "");
    }
}
