/*
 * Reply to a resume command, "ok" on success or an error.
 */
using System;

namespace ScreenRecorder.Responses
{
    public class ResumeResponse : BaseResponse
    {
        public override string Name => "resume";


        public ResumeResponse(Exception exception = null) : base(exception) { }
    }
}
