/*
 * Reports a screenshot result as "ready" on success, or in the base error format when an exception
 * is passed.
 */
using System;
using VideoModuleContract;

namespace VideoModule.OutgoingMessages.Responses
{
    /// <summary>
    /// Response to <see cref="Commands.ScreenshotCommand"/>.
    /// </summary>
    internal class ScreenshotResponse : Response
    {
        public override string SuccessfulStatus => "ready";

        public ScreenshotResponse(Exception? exception = null) 
            : base(VideoModuleCommand.screenshot, exception) { }
    }
}
