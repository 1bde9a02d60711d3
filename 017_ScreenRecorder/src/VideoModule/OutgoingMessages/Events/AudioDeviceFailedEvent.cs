/*
 * Builds the event reporting that an audio device in one direction has failed permanently. It is
 * serialized as the base event text followed by pipe-separated fields: the formatted direction,
 * the device ID, the error code and the error message. The code and message come from the
 * exception through the OutgoingMessage helpers.
 */
using System;
using AudioDevices;
using Common;
using VideoModuleContract;

namespace VideoModule.OutgoingMessages.Events
{
    /// <summary>
    /// Message informing that audio device has permanently failed.
    /// </summary>
    internal class AudioDeviceFailedEvent : Event
    {
        public AudioDataFlow DataFlow { get; }

        public string DeviceId { get; }

        public Exception Exception { get; }

        /// <summary>
        /// Only Capture or Render is accepted; a null device ID or exception throws.
        /// </summary>
        public AudioDeviceFailedEvent(AudioDataFlow dataFlow, string deviceId, Exception exception)
            : base(VideoModuleEvent.audioDeviceFailed)
        {
            // A single direction is required because the event names exactly one device side; any
            // other AudioDataFlow value throws ArgumentException.
            if (!dataFlow.In(AudioDataFlow.Capture, AudioDataFlow.Render))
                throw new ArgumentException($"Invalid value: {dataFlow}", nameof(dataFlow));

            DataFlow = dataFlow;
            DeviceId = deviceId ?? throw new ArgumentNullException(nameof(deviceId));
            Exception = exception ?? throw new ArgumentNullException(nameof(exception));
        }

        /// <summary>
        /// The exception is reduced to a code and message only when the event is formatted, so the
        /// stored Exception keeps its full detail until then.
        /// </summary>
        public override string ToString()
            => base.ToString() +
                $"|{VideoModuleProtocolFormatter.FormatEnum(DataFlow)}" +
                $"|{DeviceId}" +
                $"|{VideoModuleProtocolFormatter.FormatEnum(GetErrorCode(Exception))}|{GetExceptionMessage(Exception)}";
    }
}
