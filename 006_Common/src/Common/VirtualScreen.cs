/*
 * Reads display geometry through Win32 calls: the bounding rectangle of the virtual screen, a list
 * of all monitors, and the monitor holding the foreground window.
 */
using System.Collections.Generic;
using System.Drawing;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Gdi;
using Windows.Win32.UI.WindowsAndMessaging;
namespace Common
{
    public static class VirtualScreen
    {
        public static Rectangle GetRectangle()
        {
            // The virtual screen spans every monitor, so x and y are negative when a monitor lies
            // left of or above the primary one.
            int x = PInvoke.GetSystemMetrics(SYSTEM_METRICS_INDEX.SM_XVIRTUALSCREEN);
            int y = PInvoke.GetSystemMetrics(SYSTEM_METRICS_INDEX.SM_YVIRTUALSCREEN);
            int width = PInvoke.GetSystemMetrics(SYSTEM_METRICS_INDEX.SM_CXVIRTUALSCREEN);
            int height = PInvoke.GetSystemMetrics(SYSTEM_METRICS_INDEX.SM_CYVIRTUALSCREEN);

            return new Rectangle(x, y, width, height);
        }

        public static unsafe List<MonitorInfo> GetMonitors()
        {
            List<MonitorInfo> monitorList = new List<MonitorInfo>();
            // The callback runs once per monitor and adds to monitorList through the closure;
            // returning true keeps the enumeration going.
            PInvoke.EnumDisplayMonitors(HDC.Null, null, delegate (HMONITOR hMonitor, HDC hDC, RECT* pRect, LPARAM dwData)
                {
                    MONITORINFOEXW info = new MONITORINFOEXW();
                    // cbSize is set to the size of the extended structure so GetMonitorInfo also
                    // fills szDevice.
                    info.monitorInfo.cbSize = (uint)sizeof(MONITORINFOEXW);
                    // A monitor whose info cannot be read is skipped rather than ending the
                    // enumeration.
                    if (!(bool)PInvoke.GetMonitorInfo(hMonitor, ((MONITORINFO*)(&info))))
                    {
                        return true;
                    }

                    monitorList.Add(new MonitorInfo(hMonitor, info.szDevice.ToString()));
                return true;
            }, 0);
            return monitorList;
        }

        public static MonitorInfo GetActiveMonitor()
        {
            HWND foregroundWindow = PInvoke.GetForegroundWindow();
            // With MONITOR_DEFAULTTOPRIMARY the primary monitor is returned when the window is on
            // no monitor.
            HMONITOR monitor = PInvoke.MonitorFromWindow(foregroundWindow, MONITOR_FROM_FLAGS.MONITOR_DEFAULTTOPRIMARY);
            return new MonitorInfo(monitor);
        }
    }
}
