/*
 * Response named "captureStop" that only forwards an optional exception to the base response.
 */
using System;

namespace ScreenRecorder.Responses
{
    public class CaptureStopResponse : BaseResponse
    {
        public override string Name => "captureStop";

        public CaptureStopResponse(Exception exception = null)
            : base(exception)
        { }
    }
}
