namespace VelreTix.BackgroundServices
{
    /// <summary>
    /// Provides access to information about the active window.
    /// </summary>
    public interface IForegroundWindowInfoProvider
    {
        /// <summary>
        /// Gets the title of the foreground window (the window with which the user is currently working).
        /// </summary>
        string Title { get; }
    }
}
