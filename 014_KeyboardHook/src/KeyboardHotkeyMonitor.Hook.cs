using System;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.UI.WindowsAndMessaging;

namespace KeyboardHook
{
    public sealed partial class KeyboardHotkeyMonitor
    {
        private const uint WM_KEYDOWN = 0x0100;
        private const uint WM_KEYUP = 0x0101;
        private const uint WM_SYSKEYDOWN = 0x0104;
        private const uint WM_SYSKEYUP = 0x0105;

        /// <summary>
        /// Runs on the hook thread. While a capture is pending, a modifier change refreshes the
        /// preview and the first other key-down completes the capture; otherwise a key-down whose
        /// exact modifiers match a registered hotkey raises it. Either way the matched key is
        /// swallowed.
        /// </summary>
        private unsafe LRESULT LowLevelKeyboardProc(int code, WPARAM wParam, LPARAM lParam)
        {
            // A negative code must go straight to the next hook without being handled.
            if (code >= 0)
            {
                int keyCode = (int)((KBDLLHOOKSTRUCT*)(nint)lParam)->vkCode;
                bool keyDown = wParam == WM_KEYDOWN || wParam == WM_SYSKEYDOWN;

                if (captureRequest != null)
                {
                    if (IsModifierKey(keyCode))
                    {
                        // The async key state is updated only after the hook returns, so the
                        // preview is read afterwards.
                        if (keyDown || wParam == WM_KEYUP || wParam == WM_SYSKEYUP)
                        {
                            dispatcher?.BeginInvoke(new Action(RefreshCapturePreview));
                        }
                    }
                    else if (keyDown)
                    {
                        captureRequest.Complete(new KeyboardHotkey(keyCode, GetCurrentKeyModifiers()));
                        captureRequest = null;
                        return (LRESULT)1;
                    }
                }
                else if (keyDown && keyCode >= 0 && keyCode <= 255 && hotkeys[keyCode] is { } v
                         && v.TryGetValue(GetCurrentKeyModifiers(), out int hotkeyId))
                {
                    // The event is raised asynchronously so the hook returns at once; a slow
                    // low-level hook holds up all keyboard input.
                    RaiseHotkeyPressed(hotkeyId);
                    return (LRESULT)1;
                }
            }

            return PInvoke.CallNextHookEx(hHook, code, wParam, lParam);
        }
    }
}
