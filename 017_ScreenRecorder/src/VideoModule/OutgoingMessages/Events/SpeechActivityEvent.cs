/*
 * Signals whether sustained speech is currently detected in one audio direction. SpeechDetector
 * writes one of these after every VAD frame decision, so consecutive events often repeat the same
 * state.
 */
using System;
using AudioDevices;
using Common;
using VideoModuleContract;

namespace VideoModule.OutgoingMessages.Events
{
    /// <summary>
    /// Message describing whether speech is detected on particular audio input/output, or not.
    /// </summary>
    internal class SpeechActivityEvent : Event
    {
        public AudioDataFlow DataFlow { get; }

        public bool IsActive { get; }

        public SpeechActivityEvent(AudioDataFlow dataFlow, bool isActive)
            : base(VideoModuleEvent.speechActivity)
        {
            if (!dataFlow.In(AudioDataFlow.Capture, AudioDataFlow.Render))
                throw new ArgumentException($"Invalid value: {dataFlow}", nameof(dataFlow));

            DataFlow = dataFlow;
            IsActive = isActive;
        }

        /// <summary>
        /// The activity flag is the last pipe-separated field, after the base event text and the
        /// formatted direction.
        /// </summary>
        public override string ToString()
            => base.ToString() +
                $"|{VideoModuleProtocolFormatter.FormatEnum(DataFlow)}" +
                $"|{VideoModuleProtocolFormatter.FormatFlag(IsActive)}";
    }
}
