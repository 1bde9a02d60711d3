/*
 * Scrolls the selected capture area automatically. A one-shot timer, armed by Start, checks every
 * 80 ms whether the cursor lies inside captureArea on the named monitor. Each tick raises
 * MousePositionReport so subscribers can veto it through CanInject. When the tick is not vetoed
 * and the cursor is still inside the area, InjectMouseWheel is called. Start and the re-arm after
 * each tick both check IsDisposed under InternalDisposeLockObject. A mouse input suppressor is
 * created for the same monitor and disposed with this object.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows;
using Common;
using Microsoft.Extensions.Logging;
using MouseHook;
using Windows.Win32;
using Windows.Win32.Graphics.Gdi;
using SysPoint = System.Windows.Point;

namespace Dalvator
{
    /// <summary>
    /// Sends mouse wheel notches to the window under the cursor
    /// when the cursor is positioned inside the selected capture area.
    /// </summary>
    public sealed partial class ScrollingCaptureAutoScroller : SafeDisposable
    {
        private const int WheelDelta = -120;
        /// <summary>
        /// The timer is re-armed only after each callback finishes, so this gap runs from the end
        /// of one tick to the next, and ticks never overlap.
        /// </summary>
        private static readonly TimeSpan ScrollEventInterval = TimeSpan.FromMilliseconds(80);

        private readonly ILogger logger;
        private readonly string monitorName;
        /// <summary>
        /// In monitor-relative pixels; the cursor is shifted by the monitor origin before it is
        /// tested against this rectangle.
        /// </summary>
        private readonly Rectangle captureArea;
        private readonly ScrollingCaptureMouseInputSuppressor mouseInputSuppressor;
        private readonly Timer timer;

        private bool isStarted;

        public event EventHandler<MousePositionReportEventArgs>? MousePositionReport;

        public ScrollingCaptureAutoScroller(string monitorName, Rectangle captureArea, ILoggerFactory? loggerFactory)
        {
            if (monitorName is null)
            {
                throw new ArgumentNullException(nameof(monitorName));
            }
            // A zero or negative size, for example a width of 0, is rejected.
            if (captureArea.Width <= 0 || captureArea.Height <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(captureArea));
            }

            this.monitorName = monitorName;
            this.captureArea = captureArea;
            loggerFactory ??= Microsoft.Extensions.Logging.Abstractions.NullLoggerFactory.Instance;
            this.logger = loggerFactory.CreateLogger<ScrollingCaptureAutoScroller>();

            // If either creation throws, Dispose releases what was already built and the exception
            // is rethrown; Dispose tolerates the null field.
            try
            {
                this.mouseInputSuppressor = new ScrollingCaptureMouseInputSuppressor(monitorName, loggerFactory.CreateLogger<ScrollingCaptureMouseInputSuppressor>());
                // Created disarmed, with an infinite due time, so nothing fires before Start.
                this.timer = new Timer(TimerCallback, null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public void Start()
        {
            lock (InternalDisposeLockObject)
            {
                // Repeated calls, or a call after disposal, do nothing.
                if (IsDisposed || isStarted)
                {
                    return;
                }

                // The period is infinite, so the timer fires once and the callback re-arms it.
                timer.Change(ScrollEventInterval, Timeout.InfiniteTimeSpan);
                isStarted = true;
            }
        }

        private void TimerCallback(object? state)
        {
            try
            {
                if (IsDisposed)
                {
                    return;
                }

                var isMouseInsideCaptureArea = GetIsMouseInsideCaptureArea();
                var e = new MousePositionReportEventArgs(isMouseInsideCaptureArea);

                MousePositionReport?.Invoke(this, e);

                // Stops if the object was disposed during the event or a subscriber set CanInject
                // to false.
                if (IsDisposed || !e.CanInject)
                {
                    return;
                }

                // The cursor is checked again because it may have left the area while subscribers
                // were running.
                if (isMouseInsideCaptureArea && GetIsMouseInsideCaptureArea())
                {
                    InjectMouseWheel();
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error in timer callback");
            }
            finally
            {
                lock (InternalDisposeLockObject)
                {
                    if (!IsDisposed)
                    {
                        timer.Change(ScrollEventInterval, Timeout.InfiniteTimeSpan);
                    }
                }
            }
        }

        private bool GetIsMouseInsideCaptureArea()
        {
            // GetCursorPos gives virtual-screen coordinates; a failure throws with the last Win32
            // error.
            if (!PInvoke.GetCursorPos(out var point))
            {
                throw new WinApiException("GetCursorPos()", new Win32Exception());
            }

            // With MONITOR_DEFAULTTONULL, a point outside every monitor yields a null handle,
            // which counts as outside.
            var monitor = PInvoke.MonitorFromPoint(point, MONITOR_FROM_FLAGS.MONITOR_DEFAULTTONULL);
            if (monitor.IsNull)
            {
                return false;
            }

            var monitorInfo = new MonitorInfo(monitor);
            if (monitorInfo.MonitorName != monitorName)
            {
                return false;
            }

            var monitorRectangle = monitorInfo.GetRectangle();
            // For example, with the monitor at 1920,0, a cursor at 2020,300 becomes 100,300.
            point.Offset(-monitorRectangle.X, -monitorRectangle.Y);

            // Rectangle.Contains excludes the right and bottom edges.
            return captureArea.Contains(point);
        }

        protected override void Dispose(bool disposing)
        {
            // Either field can be null when the constructor failed partway.
            if (disposing)
            {
                timer?.Dispose();
                mouseInputSuppressor?.Dispose();
            }
        }
    }

    /// <summary>
    /// CanInject starts true; any subscriber can set it to false to skip the wheel injection for
    /// the current tick.
    /// </summary>
    public sealed class MousePositionReportEventArgs : EventArgs
    {
        public bool IsMouseInsideCaptureArea { get; }

        public bool CanInject { get; set; } = true;

        public MousePositionReportEventArgs(bool isMouseInsideCaptureArea) => this.IsMouseInsideCaptureArea = isMouseInsideCaptureArea;
    }
}
