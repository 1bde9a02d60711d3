/*
 * Carries the data flow, the device id (null when there was none) and the exception for
 * DeviceFailed.
 */
using AudioDevices;
using System;

namespace AudioCapture;

public class AudioDeviceFailedEventArgs(AudioDataFlow dataFlow, string? deviceId, Exception exception) : EventArgs
{
    public AudioDataFlow DataFlow { get; } = dataFlow;
    public string? DeviceId { get; } = deviceId;
    public Exception Exception { get; } = exception;
}
