/*
 * Reports the outcome of a frame request. It is built either from a ready flag, whose status text
 * is "ready" or "timeout", or from a non-null exception that is passed on to the base response.
 */
using System;

namespace ScreenRecorder.Responses
{
    public class CaptureGetFrameResponse : BaseResponse
    {
        public override string Name => "captureGetFrame";

        public override string SuccessfulStatus => (Ready == true ? "ready" : "timeout");

        public bool Ready { get; }

        public CaptureGetFrameResponse(bool ready)
            : base(null)
        {
            Ready = ready;
        }

        public CaptureGetFrameResponse(Exception exception)
            : base(exception)
        {
            if (exception == null)
                throw new ArgumentNullException(nameof(exception));
        }
    }
}
