/*
 * Reply to a screenshot command. Success reports "ready" instead of the base "ok".
 */
using System;

namespace ScreenRecorder.Responses
{
    public class ScreenshotResponse : BaseResponse
    {
        public override string Name => "screenshot";

        public override string SuccessfulStatus => "ready";


        public ScreenshotResponse(Exception exception = null) : base(exception) { }
    }
}
