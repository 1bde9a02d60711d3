/*
 * Reply to a terminate command, "ok" on success or an error.
 */
using System;

namespace ScreenRecorder.Responses
{
    public class TerminateResponse : BaseResponse
    {
        public override string Name => "terminate";


        public TerminateResponse(Exception exception = null) : base(exception) { }
    }
}
