using System;
using System.Threading;

namespace VelreTix.Services.Progress
{
    /// <summary>
    /// Represents an active progress session with UI
    /// </summary>
    public interface IProgressSession : IDisposable
    {
        /// <summary>
        /// Progress reporter for background operations
        /// </summary>
        IProgress<int> Progress { get; }

        /// <summary>
        /// Cancellation token for the progress operation
        /// </summary>
        CancellationToken Token { get; }

        /// <summary>
        /// Update the status message
        /// </summary>
        /// <param name="message">New message text</param>
        void UpdateMessage(string message);

        /// <summary>
        /// Set progress to indeterminate mode
        /// </summary>
        /// <param name="value">True for indeterminate, false for determinate</param>
        void SetIndeterminate(bool value);
    }
}
