/*
 * Reply to a cancel command, "ok" on success or an error.
 */
using System;

namespace ScreenRecorder.Responses
{
    public class CancelResponse : BaseResponse
    {
        public override string Name => "cancel";


        public CancelResponse(Exception exception = null) : base(exception) { }
    }
}
