/*
 * Reply to a start command. On success the flag chooses "canceled" or "ready". When an exception
 * is given, the error form is used instead.
 */
using System;

namespace ScreenRecorder.Responses
{
    public class StartResponse : BaseResponse
    {
        public override string Name => "start";

        public override string SuccessfulStatus { get; }


        public StartResponse(bool canceled, Exception exception = null) : base(exception)
        {
            SuccessfulStatus = canceled ? "canceled" : "ready";
        }
    }
}
