/*
 * Looks up Windows audio endpoints through one shared NAudio enumerator. LogAllAudioDevices writes
 * every endpoint, and the default for each flow and role, to the debug log. GetAudioDevice turns a
 * configured device id into an active endpoint, a default endpoint or null. Lookups that throw are
 * caught, so they skip a log line or give null instead of an exception.
 */
using System;
using Microsoft.Extensions.Logging;
using NAudio.CoreAudioApi;

namespace AudioCapture;

public static class AudioDeviceEnumerator
{
    /// <summary>
    /// One enumerator instance is shared by both methods.
    /// </summary>
    private static readonly MMDeviceEnumerator deviceEnumerator = new();

    public static void LogAllAudioDevices(ILogger logger)
    {
        // The device list is only used for logging, so when Debug is off nothing is enumerated.
        if (!logger.IsEnabled(LogLevel.Debug))
        {
            return;
        }

        // With every flow and every state, disabled and unplugged endpoints are listed too.
        MMDeviceCollection audioDevices = deviceEnumerator.EnumerateAudioEndPoints(DataFlow.All, DeviceState.All);

        foreach (MMDevice audioDevice in audioDevices)
        {
            string deviceName;
            try
            {
                // Reading the name can throw for some endpoints, so the exception message is
                // logged in its place and the loop goes on.
                deviceName = audioDevice.FriendlyName;
            }
            catch (Exception ex)
            {
                deviceName = ex.Message;
            }

            logger.LogDebug("Found audio device: flow={dataFlow}, name=\"{deviceName}\", state={deviceState}", audioDevice.DataFlow, deviceName, audioDevice.State);
        }

        // This checks six flow and role pairs: two flows times three roles.
        foreach (DataFlow dataFlow in new[] { DataFlow.Capture, DataFlow.Render })
        {
            foreach (Role role in new[] { Role.Console, Role.Multimedia, Role.Communications })
            {
                // This throws when no device exists for this flow and role, so that pair is
                // skipped.
                try
                {
                    MMDevice audioDevice = deviceEnumerator.GetDefaultAudioEndpoint(dataFlow, role);
                    logger.LogDebug("Default audio device: flow={dataFlow}, role={role}, name=\"{deviceName}\"", dataFlow, role, audioDevice.FriendlyName);
                }
                catch
                {
                }
            }
        }
    }

    public static MMDevice? GetAudioDevice(DataFlow dataFlow, string? deviceId)
    {
        switch (deviceId)
        {
            // These ids mean no device is wanted, so the caller gets null.
            case null or "" or "NoSound":
                return null;

            case "DefaultConsole":
                try
                {
                    return deviceEnumerator.GetDefaultAudioEndpoint(dataFlow, Role.Console);
                }
                catch
                {
                    return null;
                }

            case "DefaultCommunications":
                try
                {
                    return deviceEnumerator.GetDefaultAudioEndpoint(dataFlow, Role.Communications);
                }
                catch
                {
                    return null;
                }
        }

        // Any other value is taken as an endpoint id.
        try
        {
            MMDevice audioDevice = deviceEnumerator.GetDevice(deviceId);
            // A device that exists but is not active falls through to the console default below.
            if (audioDevice.State == DeviceState.Active)
            {
                return audioDevice;
            }
        }
        catch
        {
            // If the id is unknown, the fallback is the same as for an inactive device.
            try
            {
                return deviceEnumerator.GetDefaultAudioEndpoint(dataFlow, Role.Console);
            }
            catch
            {
                return null;
            }
        }

        // For example, the id of a disabled microphone with Capture gives the default console
        // capture device, or null if there is none.
        try
        {
            return deviceEnumerator.GetDefaultAudioEndpoint(dataFlow, Role.Console);
        }
        catch
        {
            return null;
        }
    }
}
