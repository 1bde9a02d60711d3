/*
 * Answers a pause toggle with the base response text plus the new paused flag on success, or with
 * only the error text on failure.
 */
using System;
using VideoModuleContract;

namespace VideoModule.OutgoingMessages.Responses
{
    internal class TogglePauseResponse : Response
    {
        public bool Paused { get; }

        public TogglePauseResponse(bool paused) : base(VideoModuleCommand.togglePause) => Paused = paused;

        public TogglePauseResponse(Exception exception) : base(VideoModuleCommand.togglePause, exception)
        {
            if (exception == null) throw new ArgumentNullException(nameof(exception));
        }

        /// <summary>
        /// The flag is appended only when there is no exception, so error lines keep the shared
        /// layout from Response.
        /// </summary>
        public override string ToString() => base.ToString() + (Exception == null ? "|" + VideoModuleProtocolFormatter.FormatFlag(Paused) : "");
    }
}
