using System;
using System.Drawing;
using System.Linq;
using Windows.Win32;
using Windows.Win32.Graphics.Gdi;
using Windows.Win32.UI.HiDpi;

namespace Common
{
    /// <summary>
    /// A display monitor, known by its handle and its device name (e.g. \\.\DISPLAY1). Rectangles
    /// are in desktop (virtual-screen) coordinates.
    /// </summary>
    public class MonitorInfo
    {
        private readonly HMONITOR hmonitor;

        public string MonitorName { get; }

        /// <summary>The primary monitor.</summary>
        public MonitorInfo()
            : this(PInvoke.MonitorFromPoint(default, MONITOR_FROM_FLAGS.MONITOR_DEFAULTTOPRIMARY))
        {
        }

        public MonitorInfo(nint hmonitor)
            : this(hmonitor, GetMonitorInfoEx((HMONITOR)hmonitor).szDevice.ToString())
        {
        }

        public MonitorInfo(nint hmonitor, string monitorName)
        {
            this.hmonitor = (HMONITOR)hmonitor;
            MonitorName = monitorName;
        }

        /// <summary>The attached monitor with this device name.</summary>
        public MonitorInfo(string monitorName)
            : this(VirtualScreen.GetMonitors().FirstOrDefault(x => x.MonitorName == monitorName)?.hmonitor
                  ?? throw new ArgumentException($"Monitor {monitorName} not found", nameof(monitorName)), monitorName)
        {
        }

        public Rectangle GetRectangle() => GetMonitorInfoEx(hmonitor).monitorInfo.rcMonitor;

        public Rectangle GetWorkingArea() => GetMonitorInfoEx(hmonitor).monitorInfo.rcWork;

        public int GetDpi()
        {
            PInvoke.GetDpiForMonitor(hmonitor, MONITOR_DPI_TYPE.MDT_EFFECTIVE_DPI, out uint dpiX, out _).ThrowOnFailure();
            return (int)dpiX;
        }

        /// <summary>The monitor's DPI over 96, e.g. 1.5 at 150% scaling.</summary>
        public double GetScaleFactor() => GetDpi() / 96.0;

        private static unsafe MONITORINFOEXW GetMonitorInfoEx(HMONITOR hmonitor)
        {
            MONITORINFOEXW info = new MONITORINFOEXW();
            info.monitorInfo.cbSize = (uint)sizeof(MONITORINFOEXW);
            if (!PInvoke.GetMonitorInfo(hmonitor, (MONITORINFO*)&info))
            {
                throw new WinApiException(nameof(PInvoke.GetMonitorInfo), new System.ComponentModel.Win32Exception());
            }

            return info;
        }
    }
}
