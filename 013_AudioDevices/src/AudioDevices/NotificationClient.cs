/*
 * Receives Core Audio endpoint notifications and collapses them into one DevicesChanged event.
 * Each handled callback logs at debug level and restarts a one-shot timer, so a burst of state,
 * add, remove, default or description changes yields a single event 250 ms after the last one. The
 * timer is restarted under the dispose lock and not at all once disposed; the timer callback
 * checks disposal again and logs handler exceptions instead of letting them escape.
 */
using System;
using System.Threading;
using Common;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace AudioDevices
{
    /// <inheritdoc cref="IMMNotificationClient"/>
    internal class NotificationClient : SafeDisposable, IMMNotificationClient
    {
        /// <summary>
        /// Example: callbacks at 0, 100 and 200 ms produce one event at about 450 ms.
        /// </summary>
        private const int EventDelayMs = 250;

        // Events can be received from multiple threads:
        // https://learn.microsoft.com/en-us/windows/win32/coreaudio/device-events#issuing-notifications
        private readonly ILogger logger;
        // Each notification restarts the timer, so a burst of notifications raises the event just once
        // after a <see cref="EventDelayMs"/> delay.
        // Locks are used to handle concurrency, as the events may be triggered from multiple threads.
        private readonly Timer timer;

        public event EventHandler<EventArgs>? DevicesChanged;

        /// <summary>
        /// A null logger falls back to a no-op logger. The timer is created unarmed; only
        /// StartTimer arms it.
        /// </summary>
        public NotificationClient(ILogger<NotificationClient> logger)
        {
            this.logger = logger ?? (ILogger)NullLogger.Instance;
            timer = new Timer(TimerCallback);
        }

        public void OnDeviceStateChanged(string deviceId, AudioDeviceState newState)
        {
            // The IsEnabled check skips building and boxing the log arguments when debug logging
            // is off.
            if (logger.IsEnabled(LogLevel.Debug))
            {
                logger.LogDebug("{event}: deviceId={deviceId}, newState={newState}", nameof(OnDeviceStateChanged), deviceId, newState);
            }
            StartTimer();
        }

        public void OnDeviceAdded(string deviceId)
        {
            if (logger.IsEnabled(LogLevel.Debug))
            {
                logger.LogDebug("{event}: deviceId={deviceId}", nameof(OnDeviceAdded), deviceId);
            }
            StartTimer();
        }

        public void OnDeviceRemoved(string deviceId)
        {
            if (logger.IsEnabled(LogLevel.Debug))
            {
                logger.LogDebug("{event}: deviceId={deviceId}", nameof(OnDeviceRemoved), deviceId);
            }
            StartTimer();
        }

        public void OnDefaultDeviceChanged(AudioDataFlow flow, AudioDeviceRole role, string defaultDeviceId)
        {
            if (logger.IsEnabled(LogLevel.Debug))
            {
                logger.LogDebug("{event}: deviceId={deviceId}, flow={flow}, role={role}",
                    nameof(OnDefaultDeviceChanged), defaultDeviceId, flow, role);
            }
            StartTimer();
        }

        /// <summary>
        /// Only device description changes count; every other property change is ignored without
        /// logging.
        /// </summary>
        public void OnPropertyValueChanged(string deviceId, Windows.Win32.Foundation.PROPERTYKEY key)
        {
            if (key.fmtid == Windows.Win32.PInvoke.PKEY_Device_DeviceDesc.fmtid
                    && key.pid == Windows.Win32.PInvoke.PKEY_Device_DeviceDesc.pid)
            {
                if (logger.IsEnabled(LogLevel.Debug))
                {
                    logger.LogDebug("{event}: deviceId={deviceId}, key={key}",
                        nameof(OnPropertyValueChanged), deviceId, "PKEY_Device_DeviceDesc");
                }
                StartTimer();
            }
        }

        private void StartTimer()
        {
            lock (InternalDisposeLockObject)
            {
                if (!IsDisposed)
                {
                    // Due time 250 ms with an infinite period: each call moves the single pending
                    // firing later rather than queueing another.
                    timer.Change(EventDelayMs, Timeout.Infinite);
                }
            }
        }

        /// <summary>
        /// Exceptions are caught and logged, because an unhandled exception on the thread-pool
        /// thread running this callback would end the process.
        /// </summary>
        private void TimerCallback(object? state)
        {
            if (!IsDisposed)
            {
                try
                {
                    DevicesChanged?.Invoke(this, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Failed to invoke {eventName} event handler", nameof(DevicesChanged));
                }
            }
        }

        /// <summary>
        /// Only the timer needs releasing, so nothing is done on the non-disposing path.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                timer.Dispose();
            }
        }
    }
}
