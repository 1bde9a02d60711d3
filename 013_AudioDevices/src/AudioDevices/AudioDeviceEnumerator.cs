/*
 * Wraps the Windows Core Audio device enumerator COM object to list endpoints, look up the default
 * or a given device, and optionally raise a delayed DevicesChanged event. The constructor creates
 * the enumerator through ThreadEx.RunInMTA and, when asked to subscribe, registers a
 * NotificationClient whose event is re-raised with this object as sender. Every public instance
 * lookup takes InternalDisposeLockObject and checks IsDisposed before calling COM. The lookups
 * that return AudioDevice turn each IMMDevice into one through ReadDeviceInfo, which reads the ID,
 * state, data flow and friendly name. Dispose unregisters the callback, releases the client's COM
 * wrapper and finally disposes the enumerator.
 */
using System;
using System.Collections.Generic;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.Media.Audio;
using Windows.Win32.System.Com;
using Common;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace AudioDevices
{
    public class AudioDeviceEnumerator : SafeDisposable
    {
        /// <summary>
        /// Holds the enumerator reference; set once by CreateDeviceEnumerator and disposed last in
        /// Dispose.
        /// </summary>
        private ComPtr<IMMDeviceEnumerator> deviceEnumerator;
        /// <summary>
        /// Null unless the constructor was asked to subscribe to changes.
        /// </summary>
        private readonly NotificationClient? notificationClient;
        /// <summary>
        /// COM-callable wrapper of notificationClient; it stays 0 when not subscribed, which lets
        /// Dispose skip the release.
        /// </summary>
        private nint notificationClientComPtr;
        /// <summary>
        /// Set only after registration succeeds, so Dispose unregisters only a callback the
        /// enumerator actually accepted.
        /// </summary>
        private bool isCallbackRegistered;

        public event EventHandler<EventArgs>? DevicesChanged;

        /// <summary>
        /// A null logger factory falls back to a no-op one. Any failure while creating or
        /// registering calls Dispose on the partly built object before rethrowing, so the
        /// references taken so far are released.
        /// </summary>
        public AudioDeviceEnumerator(bool subscribeToChanges, ILoggerFactory loggerFactory)
        {
            if (loggerFactory is null)
            {
                loggerFactory = NullLoggerFactory.Instance;
            }

            try
            {
                ThreadEx.RunInMTA(CreateDeviceEnumerator);

                if (subscribeToChanges)
                {
                    notificationClient = new NotificationClient(loggerFactory.CreateLogger<NotificationClient>());
                    // Re-raised with this enumerator as sender, so subscribers never see the
                    // internal client.
                    notificationClient.DevicesChanged += (s, e) => DevicesChanged?.Invoke(this, e);
                    // Must run after CreateDeviceEnumerator, because it calls through
                    // deviceEnumerator.
                    RegisterCallback();
                }
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Returns the devices that match the flow and the state bit mask, for example Render with
        /// Active|Unplugged (1|8 = 9). An endpoint whose Item call fails or whose info can't be
        /// read is skipped, so the list can be shorter than the count; when nothing matches, the
        /// list is empty.
        /// </summary>
        public unsafe IReadOnlyList<AudioDevice> EnumerateDevices(AudioDataFlow dataFlow, AudioDeviceState stateMask)
        {
            // The disposed check and all COM calls run under one lock.
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                {
                    throw new ObjectDisposedException(GetType().FullName);
                }

                var devices = new List<AudioDevice>();

                IMMDeviceCollection* pCollection;
                // The public enums are cast straight to the native types, so AudioDeviceState.All
                // (15) passes every state bit.
                deviceEnumerator.Ptr->EnumAudioEndpoints((EDataFlow)dataFlow, (DEVICE_STATE)stateMask, &pCollection)
                        .ThrowOnFailure("IMMDeviceEnumerator.EnumAudioEndpoints()");
                using ComPtr<IMMDeviceCollection> collection = pCollection;

                collection.Ptr->GetCount(out uint count)
                        .ThrowOnFailure("IMMDeviceCollection.GetCount()");

                for (uint i = 0; i < count; i++)
                {
                    IMMDevice* pDevice;
                    // A failed item is skipped instead of ending the whole enumeration.
                    HRESULT result = collection.Ptr->Item(i, &pDevice);
                    if (result.Failed)
                        continue;

                    using ComPtr<IMMDevice> device = pDevice;

                    AudioDevice? controller = ReadDeviceInfo(device);

                    // Is null if something fails (e.g. "FriendlyName" property could not be read)
                    if (controller != null)
                    {
                        devices.Add(controller);
                    }
                }

                return devices;
            }
        }

        /// <summary>
        /// A failed lookup or an unreadable device yields null rather than an exception; only a
        /// disposed enumerator throws.
        /// </summary>
        public unsafe AudioDevice? GetDefaultDevice(AudioDataFlow dataFlow, AudioDeviceRole role)
        {
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                {
                    throw new ObjectDisposedException(GetType().FullName);
                }

                IMMDevice* pDevice;
                HRESULT result = deviceEnumerator.Ptr->GetDefaultAudioEndpoint((EDataFlow)dataFlow, (ERole)role, &pDevice);
                if (result.Failed)
                {
                    // No default device found
                    return null;
                }
                else
                {
                    using ComPtr<IMMDevice> device = pDevice;
                    return ReadDeviceInfo(device);
                }
            }
        }

        /// <summary>
        /// Null or empty IDs return null before the lock, so they never throw, even after disposal.
        /// </summary>
        public unsafe AudioDevice? GetDevice(string deviceId)
        {
            if (string.IsNullOrEmpty(deviceId))
            {
                return null;
            }

            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                {
                    throw new ObjectDisposedException(GetType().FullName);
                }

                IMMDevice* pDevice;
                HRESULT result = deviceEnumerator.Ptr->GetDevice(deviceId, &pDevice);
                if (result.Failed)
                {
                    // No device with the specified ID found
                    return null;
                }
                else
                {
                    using ComPtr<IMMDevice> device = pDevice;
                    return ReadDeviceInfo(device);
                }
            }
        }

        /// <summary>
        /// Unlike GetDevice, a missing device throws here. The caller receives a raw IMMDevice
        /// pointer that is never wrapped or released in this method, so the caller owns that
        /// reference; it can be passed to GetDeviceInfo.
        /// </summary>
        public unsafe nint GetDevicePointer(string deviceId)
        {
            if (deviceId is null)
            {
                throw new ArgumentNullException(nameof(deviceId));
            }

            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                {
                    throw new ObjectDisposedException(GetType().FullName);
                }

                IMMDevice* pDevice;
                deviceEnumerator.Ptr->GetDevice(deviceId, &pDevice)
                    .ThrowOnFailure("IMMDeviceEnumerator.GetDevice()");
                return (nint)pDevice;
            }
        }

        /// <summary>
        /// Static, so no enumerator instance is needed; the pointer is only borrowed, and no
        /// reference is added or released here.
        /// </summary>
        public static unsafe AudioDevice GetDeviceInfo(nint device)
        {
            if (device == 0)
            {
                throw new ArgumentNullException(nameof(device));
            }

            return ReadDeviceInfo((IMMDevice*)device);
        }

        /// <summary>
        /// The CLSID and IID come from the Guid attributes of the interop types, and only an
        /// in-process server is requested.
        /// </summary>
        private unsafe void CreateDeviceEnumerator()
        {
            void* obj;
            Guid clsid = typeof(MMDeviceEnumerator).GUID;
            Guid iid = typeof(IMMDeviceEnumerator).GUID;
            HRESULT result = PInvoke.CoCreateInstance(
                in clsid,
                null,
                CLSCTX.CLSCTX_INPROC_SERVER,
                in iid,
                out obj);
            result.ThrowOnFailure("CoCreateInstance(MMDeviceEnumerator)");
            deviceEnumerator = (IMMDeviceEnumerator*)obj;
        }

        private unsafe void RegisterCallback()
        {
            // Creates a COM-callable wrapper for the managed client; the returned pointer holds a
            // reference that Dispose releases with Marshal.Release.
            notificationClientComPtr = System.Runtime.InteropServices.Marshal.GetComInterfaceForObject(notificationClient, typeof(IMMNotificationClient));
            deviceEnumerator.Ptr->RegisterEndpointNotificationCallback((Windows.Win32.Media.Audio.IMMNotificationClient*)notificationClientComPtr)
                .ThrowOnFailure("IMMDeviceEnumerator.RegisterEndpointNotificationCallback()");
            isCallbackRegistered = true;
        }

        // Returns null if something failed while reading the device info
        private static unsafe AudioDevice? ReadDeviceInfo(IMMDevice* device)
        {
            // Any thrown failure, from an HRESULT check or elsewhere, becomes null, so one
            // unreadable device doesn't break a whole enumeration.
            try
            {
                // Get device ID
                device->GetId(out PWSTR pwstr)
                    .ThrowOnFailure("IMMDevice.GetId()");
                string id;
                try
                {
                    // The COM-allocated ID is copied into a managed string first; finally frees
                    // the buffer even if the copy throws.
                    id = pwstr.ToString();
                }
                finally
                {
                    PInvoke.CoTaskMemFree((char*)pwstr);
                }

                // Get state
                device->GetState(out DEVICE_STATE dwState)
                    .ThrowOnFailure("IMMDevice.GetState()");

                // Get dataflow
                device->QueryInterface(out IMMEndpoint* pEndpoint)
                    .ThrowOnFailure("IMMDevice.QueryInterface<IMMEndpoint>()");
                using ComPtr<IMMEndpoint> endpoint = pEndpoint;

                // The data flow comes through the IMMEndpoint interface, and the cast to
                // AudioDataFlow below relies on matching numeric values.
                endpoint.Ptr->GetDataFlow(out EDataFlow eDataFlow)
                    .ThrowOnFailure("IMMEndpoint.GetDataFlow()");

                // Get friendly name
                Windows.Win32.UI.Shell.PropertiesSystem.IPropertyStore* pPropStore;
                device->OpenPropertyStore(Windows.Win32.System.Com.STGM.STGM_DIRECT, &pPropStore)
                    .ThrowOnFailure("IMMDevice.OpenPropertyStore()");
                using ComPtr<Windows.Win32.UI.Shell.PropertiesSystem.IPropertyStore> propertyStore = pPropStore;

                // A missing or non-string friendly name makes the whole device unreadable; the
                // helper sets the name whenever it returns true, which the null-forgiving operator
                // below relies on.
                if (!PropVariantHelper.TryReadStringProperty(propertyStore.Ptr, PInvoke.PKEY_Device_FriendlyName, out string? friendlyName))
                {
                    return null;
                }

                // Both casts assume the public enums share numeric values with EDataFlow and
                // DEVICE_STATE.
                return new AudioDevice(id, friendlyName!, (AudioDataFlow)eDataFlow, (AudioDeviceState)dwState);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Teardown runs in reverse order of setup: unregister while the enumerator is still alive,
        /// drop the wrapper reference, dispose the managed client only on the disposing path, then
        /// dispose the enumerator on both paths.
        /// </summary>
        protected unsafe override void Dispose(bool disposing)
        {
            if (isCallbackRegistered)
            {
                deviceEnumerator.Ptr->UnregisterEndpointNotificationCallback((Windows.Win32.Media.Audio.IMMNotificationClient*)notificationClientComPtr);
            }

            if (notificationClientComPtr != 0)
            {
                System.Runtime.InteropServices.Marshal.Release(notificationClientComPtr);
            }

            if (disposing)
            {
                notificationClient?.Dispose();
            }

            deviceEnumerator.Dispose();
        }
    }
}
