/*
 * Lists audio capture and render endpoints for selection and writes the chosen device IDs back to
 * Settings. One shared instance is made by CreateInstance and read through Instance. The lists are
 * rebuilt at construction and on every DevicesChanged event, always on the VideoRecordingUI
 * dispatcher thread. Afterwards the selections are restored from Settings, with DefaultConsole as
 * the fallback, while a flag stops the change handlers from writing that restore back.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using NAudio.CoreAudioApi;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace VelreTix
{
    public partial class SelectAudioDevicesVM : ObservableObject
    {
        /// <summary>
        /// Instance throws until CreateInstance has run. Construction already fills the lists
        /// through the VideoRecordingUI dispatcher, so VideoRecordingUI.Instance must be usable by
        /// then.
        /// </summary>
        private static SelectAudioDevicesVM? selectAudioDevicesVM;
        public static SelectAudioDevicesVM Instance => selectAudioDevicesVM ??
            throw new InvalidOperationException($"{nameof(SelectAudioDevicesVM)} instance not created.");
        public static void CreateInstance(Settings settings)
            => selectAudioDevicesVM = new SelectAudioDevicesVM(settings);

        /// <summary>
        /// Shown as the real device name when the default endpoint for a role cannot be obtained.
        /// </summary>
        public const string DeviceNotConnected = "Не подключено";

        private readonly Settings settings;

        private readonly AudioDevices.AudioDeviceEnumerator audioDeviceEnumerator;

        private readonly object audioDevicesLockObject = new();
        public ObservableCollection<AudioDeviceInfo> InputAudioDevices { get; } = new();
        public ObservableCollection<AudioDeviceInfo> OutputAudioDevices { get; } = new();

        [ObservableProperty]
        private string? selectedInputAudioDevice;
        [ObservableProperty]
        private string? selectedOutputAudioDevice;

        /// <summary>
        /// True only while UpdateAudioDevices restores the selections, so the OnSelected...Changed
        /// handlers leave the settings untouched.
        /// </summary>
        private bool updatingAudioDevices;

        private SelectAudioDevicesVM(Settings settings)
        {
            this.settings = settings;
            audioDeviceEnumerator = new AudioDevices.AudioDeviceEnumerator();
            audioDeviceEnumerator.DevicesChanged += DevicesChangedEventHandler;

            UpdateAudioDevices();
        }

        private void DevicesChangedEventHandler(object? sender, EventArgs e)
        {
            AppLogger.Logger.Info("Change detected in audio devices");

            UpdateAudioDevices();
        }

        private void UpdateAudioDevices()
        {
            // DevicesChanged may be raised on another thread, so the whole update is re-run
            // synchronously on the UI dispatcher. This keeps the collections and properties
            // changed only on that thread.
            if (!VideoRecordingUI.Instance.Dispatcher.CheckAccess())
            {
                VideoRecordingUI.Instance.Dispatcher.Invoke(UpdateAudioDevices);
                return;
            }

            lock (audioDevicesLockObject)
            {
                FillAudioDeviceCollection(InputAudioDevices, DataFlow.Capture);
                FillAudioDeviceCollection(OutputAudioDevices, DataFlow.Render);

                updatingAudioDevices = true;
                try
                {
                    // If the stored ID is no longer listed, for example after a microphone is
                    // unplugged, the selection shows DefaultConsole. The stored setting stays
                    // unchanged because the flag makes the handler return.
                    SelectedInputAudioDevice = InputAudioDevices.Any(x => x.Id == settings.CaptureInputAudioDeviceId) ?
                        settings.CaptureInputAudioDeviceId : "DefaultConsole";

                    SelectedOutputAudioDevice = OutputAudioDevices.Any(x => x.Id == settings.CaptureOutputAudioDeviceId) ?
                        settings.CaptureOutputAudioDeviceId : "DefaultConsole";
                }
                finally
                {
                    updatingAudioDevices = false;
                }
            }
        }

        /// <summary>
        /// Builds the complete list first and only then clears and refills the collection, so all
        /// device queries finish before the collection changes.
        /// </summary>
        private void FillAudioDeviceCollection(ICollection<AudioDeviceInfo> collection, DataFlow dataFlow)
        {
            var audioDeviceList = new List<AudioDeviceInfo>();
            using (var enumerator = new MMDeviceEnumerator())
            {
                // Three fixed entries come first (no sound, console default, communications
                // default), followed by the active endpoints.
                audioDeviceList.Add(new AudioDeviceInfo("NoSound", "Отключен"));

                string? realDeviceName = DeviceNotConnected;
                // Any exception from the default-endpoint query is swallowed, leaving the label as
                // DeviceNotConnected.
                try
                {
                    using var device = enumerator.GetDefaultAudioEndpoint(dataFlow, Role.Console);
                    realDeviceName = device.FriendlyName;
                }
                catch { }
                audioDeviceList.Add(new AudioDeviceInfo("DefaultConsole", $"Устройство по умолчанию", realDeviceName));

                realDeviceName = DeviceNotConnected;
                try
                {
                    using var device = enumerator.GetDefaultAudioEndpoint(dataFlow, Role.Communications);
                    realDeviceName = device.FriendlyName;
                }
                catch { }
                audioDeviceList.Add(new AudioDeviceInfo("DefaultCommunications", "Устройство связи по умолчанию", realDeviceName));

                // Only active endpoints are listed. One whose ID or name cannot be read is
                // skipped, and each one is disposed either way.
                foreach (var device in enumerator.EnumerateAudioEndPoints(dataFlow, DeviceState.Active))
                {
                    try
                    {
                        audioDeviceList.Add(new AudioDeviceInfo(device.ID, device.FriendlyName));
                    }
                    catch { }
                    device.Dispose();
                }
            }

            collection.Clear();
            foreach (var device in audioDeviceList)
            {
                collection.Add(device);
            }
        }
        partial void OnSelectedInputAudioDeviceChanged(string? value)
        {
            // Ignores null, changes made during a restore and values equal to the stored ID, so
            // ApplyUpdates runs only for a new value set outside UpdateAudioDevices.
            if (value is null || updatingAudioDevices || settings.CaptureInputAudioDeviceId == value)
                return;

            settings.CaptureInputAudioDeviceId = value;
            settings.ApplyUpdates();
        }
        partial void OnSelectedOutputAudioDeviceChanged(string? value)
        {
            // Same rules as the input handler, applied to the render device setting.
            if (value is null || updatingAudioDevices || settings.CaptureOutputAudioDeviceId == value)
                return;

            settings.CaptureOutputAudioDeviceId = value;
            settings.ApplyUpdates();
        }
    }

    /// <summary>
    /// List entry: Id is the value stored in settings, either an endpoint ID or NoSound,
    /// DefaultConsole or DefaultCommunications. Name is the label, and RealDeviceName is given in
    /// this file only for the two default entries.
    /// </summary>
    public class AudioDeviceInfo
    {
        public string Id { get; }
        public string Name { get; }
        public string? RealDeviceName { get; }

        public AudioDeviceInfo(string id, string name, string? realDeviceName = null)
        {
            Id = id;
            Name = name;
            RealDeviceName = realDeviceName;
        }
    }
}
