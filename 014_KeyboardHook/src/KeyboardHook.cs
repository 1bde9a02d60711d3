/*
 * Holds two immutable pairs of a virtual key code and modifier flags, one as a plain hotkey value
 * and one as event data, both set only through their constructors.
 */
using System;
using Windows.Win32;

namespace KeyboardHook
{
    public sealed class KeyboardHotkey
    {
        public int VirtualKeyCode { get; }
        public KeyModifiers Modifiers { get; }

        /// <summary>
        /// Both values are stored unchanged, with no range check.
        /// </summary>
        public KeyboardHotkey(int virtualKeyCode, KeyModifiers modifiers)
        {
            VirtualKeyCode = virtualKeyCode;
            Modifiers = modifiers;
        }
    }

    public sealed class KeyboardHotkeyCapturePreviewEventArgs : EventArgs
    {
        public int VirtualKeyCode { get; }
        public KeyModifiers Modifiers { get; }

        /// <summary>
        /// Copies the pair as passed; nothing ties it to a KeyboardHotkey instance.
        /// </summary>
        public KeyboardHotkeyCapturePreviewEventArgs(int virtualKeyCode, KeyModifiers modifiers)
        {
            VirtualKeyCode = virtualKeyCode;
            Modifiers = modifiers;
        }
    }
}
