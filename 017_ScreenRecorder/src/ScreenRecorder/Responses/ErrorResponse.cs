/*
 * Error reply whose name is supplied by the caller. This lets a failure be reported under the
 * received command's name.
 */
using System;

namespace ScreenRecorder.Responses
{
    public class ErrorResponse : BaseResponse
    {
        public override string Name { get; }


        public ErrorResponse(string commandName, Exception exception) : base(exception)
        {
            Name = commandName;
        }
    }
}
