/*
 * Progress notification carrying elapsed and maximum recording time. It is rejected if either is
 * negative. It implements IResponse, so it can travel on the response or event channels. Its text
 * form uses the "event" prefix instead of "response". For example, 90 seconds of a 30-minute limit
 * becomes "event|recordingProgress|00:01:30|00:30:00".
 */
using System;
using ScreenRecorder.Responses;

namespace ScreenRecorder.Events
{
    public class RecordingProgressEvent : IEvent, IResponse
    {
        public string Name => "recordingProgress";

        public TimeSpan Duration { get; }

        public TimeSpan MaxDuration { get; }
        

        public RecordingProgressEvent(TimeSpan duration, TimeSpan maxDuration)
        {
            // Zero is allowed for both values, so a progress report at the very start is valid.
            if (duration < TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException(nameof(duration));
            }

            if (maxDuration < TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException(nameof(maxDuration));
            }

            Duration = duration;
            MaxDuration = maxDuration;
        }


        public override string ToString()
        {
            return $"event|{Name}|{Duration}|{MaxDuration}";
        }
    }
}
