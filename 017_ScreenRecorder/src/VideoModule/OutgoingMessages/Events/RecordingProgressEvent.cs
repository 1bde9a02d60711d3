/*
 * Reports how long the current recording has run, together with its maximum duration. Both are
 * serialized as formatted TimeSpans after the base event text.
 */
using System;
using VideoModuleContract;

namespace VideoModule.OutgoingMessages.Events
{
    /// <summary>
    /// Message describing the duration of a recording.
    /// </summary>
    internal class RecordingProgressEvent : Event
    {
        public TimeSpan Duration { get; }

        public TimeSpan MaxDuration { get; }

        public RecordingProgressEvent(TimeSpan duration, TimeSpan maxDuration)
            : base(VideoModuleEvent.recordingProgress)
        {
            // Negative values throw, but zero is allowed, and the two values are not compared, so
            // a duration above the maximum still constructs.
            if (duration < TimeSpan.Zero) throw new ArgumentOutOfRangeException(nameof(duration));
            if (maxDuration < TimeSpan.Zero) throw new ArgumentOutOfRangeException(nameof(maxDuration));

            Duration = duration;
            MaxDuration = maxDuration;
        }

        public override string ToString()
            => base.ToString() +
                $"|{VideoModuleProtocolFormatter.FormatTimeSpan(Duration)}" +
                $"|{VideoModuleProtocolFormatter.FormatTimeSpan(MaxDuration)}";
    }
}
