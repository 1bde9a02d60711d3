/*
 * Response named "captureStart" that only forwards an optional exception to the base response.
 */
using System;

namespace ScreenRecorder.Responses
{
    public class CaptureStartResponse : BaseResponse
    {
        public override string Name => "captureStart";

        public CaptureStartResponse(Exception exception = null)
            : base(exception)
        { }
    }
}
