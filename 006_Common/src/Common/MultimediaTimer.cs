/*
 * Runs a callback periodically through the winmm multimedia timer API. Start registers a periodic
 * native timer whose callback is a managed delegate, which forwards to the user callback with the
 * stored state. Stop and Dispose kill the native timer. A nonzero timerID marks a running timer,
 * and Start and Stop serialize on the base class's dispose lock so they cannot interleave with
 * each other.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;

namespace Common
{
    /// <summary>
    /// Windows的MultimediaTimer(多媒体定时器)。准确度为1ms。
    /// 参考<see href="https://stackoverflow.com/q/49161811"/>。<br/>
    /// 官方文档：<see href="https://docs.microsoft.com/en-us/windows/win32/multimedia/multimedia-timers"/>
    /// </summary>
    public class MultimediaTimer : SafeDisposable
    {
        /// <summary>
        /// 计时器精度(ms)。
        /// </summary>
        public const uint Resolution = 1;

        // 代码依照的文档：https://msdn.microsoft.com/en-us/library/dd757598(v=vs.85).aspx

        [DllImport("winmm.dll", SetLastError = true)]
        private static extern uint timeSetEvent(uint uDelay, uint uResolution, SystemTimerCallback lpTimeProc, IntPtr dwUser, uint fuEvent);

        [DllImport("winmm.dll", SetLastError = true)]
        private static extern uint timeKillEvent(uint uTimerID);

        /// <summary>
        /// Start combines these flags to get periodic firing and to prevent further events after
        /// timeKillEvent is called.
        /// </summary>
        private const uint TIME_PERIODIC = 0x01;
        private const uint TIME_CALLBACK_FUNCTION = 0x0000;
        private const uint TIME_KILL_SYNCHRONOUS = 0x0100;

        private delegate void SystemTimerCallback(
            uint uTimerID, uint uMsg, IntPtr dwUser, uint dw1, uint dw2);

        /// <summary>
        /// 系统回调(系统内部回调到这里的方法，然后再调userCallback)。
        /// </summary>
        private readonly SystemTimerCallback systemCallback;

        private uint timerID;

        private TimerCallback userCallback;

        private object userState;

        /// <summary>
        /// Initializes a new instance of the <see cref="MultimediaTimer"/> class.
        /// </summary>
        /// <param name="callback">回调。</param>
        /// <param name="state">回调参数。</param>
        public MultimediaTimer(TimerCallback callback, object state = null)
        {
            // The delegate is kept in a field for the lifetime of this object because native code
            // holds only a function pointer. Without this reference the GC could collect the
            // delegate while the timer still calls it.
            this.systemCallback = this.SystemCallback;
            this.userCallback = callback ?? throw new ArgumentNullException(nameof(callback));
            this.userState = state;
        }

        private void SystemCallback(uint uTimerID, uint uMsg, IntPtr dwUser, uint dw1, uint dw2)
        {
            // The native arguments are ignored, and only the stored state is passed on.
            this.userCallback.Invoke(this.userState);
        }

        /// <summary>
        /// 启动计时器。
        /// </summary>
        /// <param name="interval">计时器间隔(ms)。</param>
        public void Start(uint interval)
        {
            // Zero is rejected. For example, Start(10) asks for a callback every 10 ms at 1 ms
            // resolution.
            if (interval == 0) throw new ArgumentOutOfRangeException(nameof(interval));
            lock (this.InternalDisposeLockObject)
            {
                if (this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
                // Calling Start twice without Stop throws. After Stop resets timerID to 0, the
                // timer can be started again.
                if (this.timerID != 0) throw new InvalidOperationException(string.Format("Object {0} is already running.", this));

                this.timerID = timeSetEvent(interval, Resolution, this.systemCallback, IntPtr.Zero, TIME_PERIODIC | TIME_KILL_SYNCHRONOUS);
                // timeSetEvent returns 0 on failure, and the last Win32 error, kept because of
                // SetLastError, becomes the exception.
                if (this.timerID == 0)
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
            }
        }

        /// <summary>
        /// 终止计时器。
        /// </summary>
        public void Stop()
        {
            lock (this.InternalDisposeLockObject)
            {
                // Calling Stop after disposal does nothing rather than throwing.
                if (this.IsDisposed) return;
                this.DoStop();
            }
        }

        private void DoStop()
        {
            if (this.timerID != 0)
            {
                timeKillEvent(this.timerID);
                // Resetting to 0 lets Start run again and makes repeated Stop or Dispose calls do
                // nothing.
                this.timerID = 0;
            }
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // The native timer is killed on both the dispose and finalizer paths, but managed
            // references are cleared only when disposing.
            this.DoStop();
            if (disposing)
            {
                this.userCallback = null;
                this.userState = null;
            }
        }
    }
}
