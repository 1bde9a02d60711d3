/*
 * Reply to a stop command, "ok" on success or an error.
 */
using System;

namespace ScreenRecorder.Responses
{
    public class StopResponse : BaseResponse
    {
        public override string Name => "stop";

        
        public StopResponse(Exception exception = null) : base(exception) { }
    }
}
