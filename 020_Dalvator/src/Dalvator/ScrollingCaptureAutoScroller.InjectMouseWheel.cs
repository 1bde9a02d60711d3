using System.ComponentModel;
using Common;
using MouseHook;
using Windows.Win32;
using Windows.Win32.UI.Input.KeyboardAndMouse;

namespace Dalvator
{
    public sealed partial class ScrollingCaptureAutoScroller
    {
        /// <summary>
        /// Sends one wheel notch at the cursor, which the caller has found inside the capture area;
        /// the extra info marks it as the capture's own input, which the suppressor lets through.
        /// </summary>
        private unsafe void InjectMouseWheel()
        {
            var input = new INPUT { type = INPUT_TYPE.INPUT_MOUSE };
            input.Anonymous.mi.mouseData = WheelDelta;
            input.Anonymous.mi.dwFlags = MOUSE_EVENT_FLAGS.MOUSEEVENTF_WHEEL;
            input.Anonymous.mi.dwExtraInfo = ScrollingCaptureMouseInputSuppressor.AutoScrollExtraInfo;

            if (PInvoke.SendInput(1, &input, sizeof(INPUT)) != 1)
            {
                throw new WinApiException("SendInput()", new Win32Exception());
            }
        }
    }
}
