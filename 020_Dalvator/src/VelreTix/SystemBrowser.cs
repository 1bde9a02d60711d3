/*
 * Opens a link with the shell's default handler, and logs a failure to start it instead of
 * throwing.
 */
using System;
using System.Diagnostics;

namespace VelreTix
{
    internal class SystemBrowser
    {
        internal static void OpenLink(string link)
        {
            try
            {
                Process.Start(new ProcessStartInfo(link) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                AppLogger.Logger.Error(ex);
            }
        }
    }
}
