using System;

namespace KeyboardHook
{
    /// <summary>
    /// provides additional information about the event 
    /// that a globally registered keyboard hotkey is pressed
    /// </summary>
    public sealed class KeyboardHotkeyPressedEventArgs : EventArgs
    {
        /// <summary>
        /// gets the hotkey ID of the keyboard hotkey
        /// </summary>
        public int HotkeyId { get; }

        /// <summary>
        /// creates a new instance of the <see cref="KeyboardHotkeyPressedEventArgs"/> class
        /// </summary>
        /// <param name="hotkeyId">the hotkey ID of the keyboard hotkey</param>
        public KeyboardHotkeyPressedEventArgs(int hotkeyId)
        {
            // The id is whatever was passed to RegisterHotkey. It is not checked for uniqueness,
            // so several combinations may report the same id.
            HotkeyId = hotkeyId;
        }
    }
}
