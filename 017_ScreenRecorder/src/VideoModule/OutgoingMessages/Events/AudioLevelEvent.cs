/*
 * Carries one audio peak reading for a single direction. It is formatted as the base event text,
 * then the direction and the level, separated by pipes.
 */
using System;
using AudioDevices;
using Common;
using VideoModuleContract;

namespace VideoModule.OutgoingMessages.Events
{
    /// <summary>
    /// Message reporting the current audio peak.
    /// </summary>
    internal class AudioLevelEvent : Event
    {
        public AudioDataFlow DataFlow { get; }

        public float Level { get; }

        public AudioLevelEvent(AudioDataFlow dataFlow, float level)
            : base(VideoModuleEvent.audioLevel)
        {
            if (!dataFlow.In(AudioDataFlow.Capture, AudioDataFlow.Render))
                throw new ArgumentException($"Invalid value: {dataFlow}", nameof(dataFlow));

            DataFlow = dataFlow;
            // The level is stored without a range check, so any float, including NaN or a negative
            // value, reaches FormatSingle.
            Level = level;
        }

        public override string ToString()
            => base.ToString() +
                $"|{VideoModuleProtocolFormatter.FormatEnum(DataFlow)}" +
                $"|{VideoModuleProtocolFormatter.FormatSingle(Level)}";
    }
}
