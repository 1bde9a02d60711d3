/*
 * Receives Core Audio endpoint notifications and collapses bursts of them into one DevicesChanged
 * event. Each relevant callback restarts a one-shot 250 ms timer, and the event is raised on a
 * thread-pool thread only when the timer fires without being restarted. Disposal disposes the
 * timer, and both restarting and raising check IsDisposed first.
 */
using NAudio.CoreAudioApi;
using NAudio.CoreAudioApi.Interfaces;
using System;
using System.Threading;
using Common;

namespace VelreTix.AudioDevices
{
    class NotificationClient : SafeDisposable, IMMNotificationClient
    {
        public event EventHandler<EventArgs> DevicesChanged;

        private readonly Timer timer;

        private const int EventDelayMs = 250;

        public NotificationClient()
        {
            this.timer = new Timer(TimerCallback);
        }

        public void OnDeviceStateChanged(string deviceId, DeviceState newState)
        {
            StartTimer();
        }

        public void OnDeviceAdded(string pwstrDeviceId)
        {
            StartTimer();
        }

        public void OnDeviceRemoved(string deviceId)
        {
            StartTimer();
        }

        public void OnDefaultDeviceChanged(DataFlow flow, Role role, string defaultDeviceId)
        {
            StartTimer();
        }

        public void OnPropertyValueChanged(string pwstrDeviceId, PropertyKey key)
        {
            // Only a change to the device description counts; other property changes are ignored.
            if (key.Equals(PropertyKeys.PKEY_Device_DeviceDesc))
            {
                StartTimer();
            }
        }

        private void StartTimer()
        {
            lock (InternalDisposeLockObject)
            {
                if (!IsDisposed)
                {
                    // Timeout.Infinite as the period makes the timer fire once. For example,
                    // removal, state and default-device callbacks 100 ms apart produce one event
                    // 250 ms after the last of them.
                    this.timer.Change(EventDelayMs, Timeout.Infinite);
                }
            }
        }

        private void TimerCallback(object state)
        {
            if (!IsDisposed)
            {
                DevicesChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.timer.Dispose();
            }
        }
    }
}
