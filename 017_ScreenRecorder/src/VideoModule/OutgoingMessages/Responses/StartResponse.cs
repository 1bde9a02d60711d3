/*
 * Start succeeds with "canceled" or "ready", fixed at construction; the status is ignored whenever
 * an exception is present.
 */
using System;
using VideoModuleContract;

namespace VideoModule.OutgoingMessages.Responses
{
    internal class StartResponse : Response
    {
        public override string SuccessfulStatus { get; }

        public StartResponse(bool canceled, Exception? exception = null)
            : base(VideoModuleCommand.start, exception) => SuccessfulStatus = canceled ? "canceled" : "ready";
    }
}
