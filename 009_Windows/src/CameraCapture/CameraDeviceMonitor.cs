/*
 * Watches for camera capture devices being added or removed, and lists the current ones. The
 * constructor creates a hidden message-only window and registers it for device-interface
 * notifications in the capture category. Each WM_DEVICECHANGE the window receives restarts a
 * one-shot timer, so a burst of messages within 250 ms raises DevicesChanged once, from the
 * timer's thread-pool callback. GetDevices works apart from that path: it enumerates video capture
 * sources through Media Foundation on an MTA thread. Dispose unregisters the notification before
 * destroying the window, and disposes the timer only on the disposing path.
 */
using Common;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Windows.Win32;
using Windows.Win32.Foundation;
using static Windows.Win32.PInvoke;
using Windows.Win32.Media.KernelStreaming;
using Windows.Win32.Media.MediaFoundation;
using static Windows.Win32.UI.WindowsAndMessaging.WNDCLASS_STYLES;
using static Windows.Win32.UI.WindowsAndMessaging.WINDOW_EX_STYLE;
using static Windows.Win32.UI.WindowsAndMessaging.WINDOW_STYLE;
using Windows.Win32.UI.WindowsAndMessaging;

namespace CameraCapture
{
    public class CameraDeviceMonitor : SafeDisposable
    {
        /// <summary>
        /// Debounce delay. Each device message pushes the single event back to 250 ms after the
        /// latest message.
        /// </summary>
        private const int EventDelayMs = 250;

        public event EventHandler<EventArgs> DevicesChanged;

        private readonly Microsoft.Extensions.Logging.ILogger logger;
        private readonly System.Threading.Timer timer;

        private HWND hWnd = HWND.Null;
        /// <summary>
        /// Held in a field so the delegate is not garbage-collected while the native window class
        /// still calls through its function pointer.
        /// </summary>
        private WNDPROC wndProc;
        private HDEVNOTIFY hDevNotify = HDEVNOTIFY.Null;

        /// <summary>
        /// The MediaFoundationInitializer argument is never read. Requiring one means the caller
        /// must already have constructed it, and so started Media Foundation.
        /// </summary>
        public CameraDeviceMonitor(MediaFoundationInitializer _, ILogger<CameraDeviceMonitor> logger = null)
        {
            this.logger = (Microsoft.Extensions.Logging.ILogger?)logger ?? Microsoft.Extensions.Logging.Abstractions.NullLogger.Instance;

            // Created with no due time, so it stays dormant until StartTimer calls Change.
            timer = new System.Threading.Timer(TimerCallback);

            try
            {
                // The window must exist first, because its handle is the notification target.
                CreateMessageWindow();
                RegisterForDeviceNotification();
            }
            catch
            {
                // Releases whatever was created before the failure. The unregister and destroy
                // steps both skip null handles.
                Dispose();
                throw;
            }
        }

        public unsafe List<CameraDeviceDescription> GetDevices()
        {
            return ThreadEx.RunInMTA(() =>
            {
                var list = new List<CameraDeviceDescription>();

                IMFAttributes* pDevAttributes;
                // An attribute store sized for the one attribute set below, the capture source
                // type.
                MFCreateAttributes(&pDevAttributes, 1).ThrowOnFailure("MFCreateAttributes()");

                using (var devAttributes = (ComPtr<IMFAttributes>)pDevAttributes)
                {
                    devAttributes.Ptr->SetGUID(MF_DEVSOURCE_ATTRIBUTE_SOURCE_TYPE, MF_DEVSOURCE_ATTRIBUTE_SOURCE_TYPE_VIDCAP_GUID)
                        .ThrowOnFailure("IMFAttributes.SetGUID(MF_DEVSOURCE_ATTRIBUTE_SOURCE_TYPE)");

                    // Returns a CoTaskMem-allocated array of activation objects. Each element is
                    // released by its ComPtr in the loop, and the array itself is freed
                    // afterwards.
                    MFEnumDeviceSources((IMFAttributes*)devAttributes, out var ppDevices, out var devicesCount).ThrowOnFailure("MFEnumDeviceSources()");

                    for (var i = 0; i < devicesCount; ++i)
                    {
                        // A failure on one device only drops that device from the list. The using
                        // block sits inside the try, so the device is still released.
                        try
                        {
                            using (var device = (ComPtr<IMFActivate>)ppDevices[i])
                            {
                                device.Ptr->GetAllocatedString(MF_DEVSOURCE_ATTRIBUTE_SOURCE_TYPE_VIDCAP_SYMBOLIC_LINK, out var pIdentifier, out var _)
                                    .ThrowOnFailure("IMFActivate.GetAllocatedString(MF_DEVSOURCE_ATTRIBUTE_SOURCE_TYPE_VIDCAP_SYMBOLIC_LINK)");
                                var identifier = pIdentifier.ToString();
                                // Freed as soon as it has been copied into a managed string,
                                // because the string was allocated by the callee.
                                Marshal.FreeCoTaskMem((IntPtr)(char*)pIdentifier);

                                device.Ptr->GetAllocatedString(MF_DEVSOURCE_ATTRIBUTE_FRIENDLY_NAME, out var pDisplayName, out var _)
                                    .ThrowOnFailure("IMFActivate.GetAllocatedString(MF_DEVSOURCE_ATTRIBUTE_FRIENDLY_NAME)");
                                var displayName = pDisplayName.ToString();
                                Marshal.FreeCoTaskMem((IntPtr)(char*)pDisplayName);

                                list.Add(new CameraDeviceDescription(identifier, displayName));
                            }
                        }
                        catch
                        {
                            // Skip
                        }
                    }

                    Marshal.FreeCoTaskMem((IntPtr)ppDevices);

                    return list;
                }
            });
        }

        private unsafe void CreateMessageWindow()
        {
            // A GUID suffix makes each instance's class name unique, so several monitors can
            // register classes without a name clash.
            var className = typeof(CameraDeviceMonitor).Name + "_" + Guid.NewGuid().ToString();
            wndProc = new WNDPROC(WndProc);

            fixed (char* pClassName = className)
            {
                var wndClass = new WNDCLASSW
                {
                    lpfnWndProc = wndProc,
                    lpszClassName = (PCWSTR)pClassName
                };

                // RegisterClassW returns a class atom, or 0 on failure. The import sets
                // SetLastError, so Win32Exception picks up the error code.
                var result = PInvokeCorrections.RegisterClass(wndClass);
                if (result == 0)
                {
                    throw new WinApiException($"RegisterClass({className})", new Win32Exception());
                }

                // HWND_MESSAGE as the parent makes a message-only window, which has no visible
                // surface but can still receive messages.
                hWnd = CreateWindowEx(WS_EX_LEFT, className, "", WS_OVERLAPPED, 0, 0, 1, 1, HWND.HWND_MESSAGE, null, null, null);
                if (hWnd.IsNull)
                {
                    throw new WinApiException($"CreateWindowEx({className})", new Win32Exception());
                }
            }
        }

        private void DestroyMessageWindow()
        {
            if (!hWnd.IsNull)
            {
                DestroyWindow(hWnd);
                hWnd = HWND.Null;
            }
        }

        private LRESULT WndProc(HWND hWnd, uint uMsg, WPARAM wParam, LPARAM lParam)
        {
            switch (uMsg)
            {
                // Every WM_DEVICECHANGE restarts the timer, whatever its wParam. Returning 1
                // (TRUE) accepts the message.
                case WM_DEVICECHANGE:
                    StartTimer();
                    return (LRESULT)1;
            }

            return DefWindowProc(hWnd, uMsg, wParam, lParam);
        }

        private unsafe void RegisterForDeviceNotification()
        {
            // Filters notifications to device interfaces in the KSCATEGORY_CAPTURE class.
            // dbcc_size must hold the struct's size.
            var di = new DEV_BROADCAST_DEVICEINTERFACE_W
            {
                dbcc_size = (uint)sizeof(DEV_BROADCAST_DEVICEINTERFACE_W),
                dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE,
                dbcc_classguid = typeof(KSCATEGORY_CAPTURE).GUID
            };

            hDevNotify = RegisterDeviceNotification((HANDLE)hWnd, &di, REGISTER_NOTIFICATION_FLAGS.DEVICE_NOTIFY_WINDOW_HANDLE);
            if (hDevNotify.Value == null)
            {
                throw new WinApiException("RegisterDeviceNotification()", new Win32Exception());
            }
        }

        private unsafe void UnregisterForDeviceNotification()
        {
            if (hDevNotify.Value != null)
            {
                UnregisterDeviceNotification(hDevNotify);
                // Reset so that a second Dispose call skips the unregister.
                hDevNotify = default;
            }
        }

        private void StartTimer()
        {
            lock (InternalDisposeLockObject)
            {
                if (!IsDisposed)
                {
                    // Due time EventDelayMs and period Infinite make a one-shot countdown. Calling
                    // Change again before it fires restarts it, so only the last message in a
                    // burst leads to a callback.
                    timer.Change(EventDelayMs, System.Threading.Timeout.Infinite);
                }
            }
        }

        private void TimerCallback(object state)
        {
            // Handler exceptions are logged and swallowed, because an unhandled exception thrown
            // on a timer callback thread would end the process.
            if (!IsDisposed)
            {
                try
                {
                    DevicesChanged?.Invoke(this, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Failed to call event handler of CameraDeviceMonitor.DevicesChanged");
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The notification is unregistered while the window it targets still exists. The
            // native handles are released on both the dispose and finalize paths.
            UnregisterForDeviceNotification();
            DestroyMessageWindow();

            if (disposing)
            {
                timer.Dispose();
            }
        }
    }
}
