/*
 * Reply to a pause command, "ok" on success or an error.
 */
using System;

namespace ScreenRecorder.Responses
{
    public class PauseResponse : BaseResponse
    {
        public override string Name => "pause";


        public PauseResponse(Exception exception = null) : base(exception) { }
    }
}
