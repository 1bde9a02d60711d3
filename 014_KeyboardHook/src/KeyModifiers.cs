using System;

namespace KeyboardHook
{
    /// <summary>
    /// specifies modifier keys
    /// </summary>
    [Flags]
    public enum KeyModifiers
    {
        /// <summary>
        /// no modifiers
        /// </summary>
        None = 0,
        /// <summary>
        /// alt key
        /// </summary>
        Alt = 1,
        /// <summary>
        /// control key
        /// </summary>
        Control = 2,
        /// <summary>
        /// shift key
        /// </summary>
        Shift = 4,
        /// <summary>
        /// Windows key
        /// </summary>
        Windows = 8,
    }
}
