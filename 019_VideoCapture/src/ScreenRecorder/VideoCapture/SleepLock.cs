/*
 * Keeps Windows from sleeping while an instance is alive. The constructor requires the system, and
 * optionally the display, to stay on, and Dispose sets the bare continuous flag, which drops both
 * requirements.
 */
using System;
using Windows.Win32;
using Common.Util;

namespace ScreenRecorder.VideoCapture
{
    public class SleepLock : IDisposable
    {
        public SleepLock(bool displayOn)
        {
            unsafe
            {
                // ES_CONTINUOUS keeps these flags in force after the call returns, until the next
                // call that also passes ES_CONTINUOUS.
                var ret = Helper.Try(() =>
                    PInvoke.SetThreadExecutionState(displayOn
                        ? 
                        EXECUTION_STATE.ES_CONTINUOUS |
                        EXECUTION_STATE.ES_SYSTEM_REQUIRED |
                        EXECUTION_STATE.ES_DISPLAY_REQUIRED
                        :
                        EXECUTION_STATE.ES_CONTINUOUS |
                        EXECUTION_STATE.ES_SYSTEM_REQUIRED
                        )
                );

                Logger.debug($"ret: {ret}");
            }
        }
        public void Dispose()
        {
            unsafe
            {
                // With no other flag set, this lets the system sleep again.
                var ret = Helper.Try(() =>
                    PInvoke.SetThreadExecutionState(EXECUTION_STATE.ES_CONTINUOUS)
                );

                Logger.debug($"ret: {ret}");
            }
        }
    }
}
