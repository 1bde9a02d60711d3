/*
 * Wraps the Core Audio device enumerator and registers a NotificationClient for endpoint
 * notifications. It re-raises that client's debounced DevicesChanged event with itself as sender.
 * Dispose unregisters the callback, detaches the handler and disposes both objects. Events come
 * from a thread-pool timer callback, so UI subscribers must marshal them to their own thread.
 */
using NAudio.CoreAudioApi;
using NAudio.CoreAudioApi.Interfaces;
using System;
using Common;

namespace VelreTix.AudioDevices
{
    public class AudioDeviceEnumerator : BaseDisposable
    {
        private readonly MMDeviceEnumerator deviceEnumerator;
        private readonly NotificationClient notificationClient;

        public event EventHandler<EventArgs> DevicesChanged;

        public AudioDeviceEnumerator()
        {
            try
            {
                deviceEnumerator = new MMDeviceEnumerator();
                notificationClient = new NotificationClient();
                notificationClient.DevicesChanged += DevicesChangedEventHandler;
                deviceEnumerator.RegisterEndpointNotificationCallback(notificationClient);
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }

        private void DevicesChangedEventHandler(object sender, EventArgs e)
        {
            DevicesChanged?.Invoke(this, e);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // Runs even when disposing is false; any error here, such as when construction
                // failed before registration, is ignored.
                deviceEnumerator?.UnregisterEndpointNotificationCallback(notificationClient);
            }
            catch
            {
            }

            if (disposing)
            {
                deviceEnumerator?.Dispose();

                if (notificationClient != null)
                {
                    notificationClient.DevicesChanged -= DevicesChangedEventHandler;
                    notificationClient.Dispose();
                }
            }
        }
    }
}
