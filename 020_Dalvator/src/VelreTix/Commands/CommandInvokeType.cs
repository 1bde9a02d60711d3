namespace VelreTix.Commands
{
    /// <summary>
    /// Specifies how the command is invoked.
    /// </summary>
    public enum CommandInvokeType
    {
        /// <summary>
        /// Other.
        /// </summary>
        Other,
        /// <summary>
        /// By using global hotkey.
        /// </summary>
        Hotkey,
        /// <summary>
        /// By using mouse.
        /// </summary>
        Mouse // e.g. middle mouse button interception active
    }
}
