using System.Threading;
using System.Windows;

namespace VelreTix.Services.Progress
{
    /// <summary>
    /// Service to manage progress sessions with optional UI
    /// </summary>
    public interface IProgressWindowService
    {
        /// <summary>
        /// Try to show a progress window. If UI is not desired or fails, returns a session without UI.
        /// </summary>
        /// <param name="message">Initial message to display</param>
        /// <param name="showUi">Whether to show UI window</param>
        /// <param name="owner">Optional owner window for proper positioning</param>
        /// <param name="externalToken">External cancellation token</param>
        /// <returns>Progress session</returns>
        IProgressSession TryShow(
            string message, 
            bool showUi, 
            Window owner = null, 
            CancellationToken externalToken = default);

        /// <summary>
        /// Overload with HWND owner for parent_hwnd scenarios
        /// </summary>
        /// <param name="message">Initial message to display</param>
        /// <param name="showUi">Whether to show UI window</param>
        /// <param name="ownerHwnd">Owner window handle</param>
        /// <param name="externalToken">External cancellation token</param>
        /// <returns>Progress session</returns>
        IProgressSession TryShow(
            string message, 
            bool showUi, 
            System.IntPtr ownerHwnd, 
            CancellationToken externalToken = default);
    }
}
