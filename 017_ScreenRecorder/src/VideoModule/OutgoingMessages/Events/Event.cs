using VideoModuleContract;

namespace VideoModule.OutgoingMessages.Events
{
    /// <summary>
    /// Base class for all notifications sent by this application.
    /// </summary>
    internal class Event : OutgoingMessage
    {
        public VideoModuleEvent Kind { get; }

        public Event(VideoModuleEvent kind) => Kind = kind;

        /// <summary>
        /// Subclasses append their own fields as further "|"-separated values.
        /// </summary>
        public override string ToString() => "event|" + VideoModuleProtocolFormatter.FormatEnum(Kind);
    }
}
