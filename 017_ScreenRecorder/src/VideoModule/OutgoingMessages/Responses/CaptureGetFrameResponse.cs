/*
 * Answers a frame request with "ready" when a frame was available and "timeout" otherwise, or in
 * the base error format when built from an exception.
 */
using System;
using VideoModuleContract;

namespace VideoModule.OutgoingMessages.Responses
{
    internal class CaptureGetFrameResponse : Response
    {
        public bool Ready { get; }

        public override string SuccessfulStatus => Ready ? "ready" : "timeout";

        public CaptureGetFrameResponse(bool ready) : base(VideoModuleCommand.captureGetFrame)
            => Ready = ready;

        public CaptureGetFrameResponse(Exception exception) : base(VideoModuleCommand.captureGetFrame, exception)
        {
            // A null exception would make the response render as a successful timeout, so it is
            // rejected.
            if (exception == null) throw new ArgumentNullException(nameof(exception));
        }
    }
}
