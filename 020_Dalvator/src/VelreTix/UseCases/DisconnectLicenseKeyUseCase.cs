/*
 * Releases the license from this machine through the license's Disconnect call. On success it
 * clears the stored license, saves settings and tells the slave app over IPC to leave pro mode.
 * The user gets a balloon in both cases.
 */
using VelreTix.SkrSlaveApp;
using System;
using System.Threading.Tasks;

namespace VelreTix.UseCases
{
    internal class DisconnectLicenseKeyUseCase
    {
        private Settings settings;
        private IIPCProxy velreTixController;
        private Action<bool, string, Action> notifyUser;

        public DisconnectLicenseKeyUseCase(Settings settings, IIPCProxy velreTixController, Action<bool, string, Action> notifyUser)
        {
            this.settings = settings;
            this.velreTixController = velreTixController;
            this.notifyUser = notifyUser;
        }

        /// <summary>
        /// Returns true whenever the disconnect call completed, even when the server refused it; it
        /// returns false only when an exception was thrown, including one from the slave-app
        /// command.
        /// </summary>
        internal async Task<bool> Execute()
        {
            AppLogger.Logger.Info(GetType().Name + ": Start");

            var result = false;
            try
            {
                var disconnected = await settings.License.Disconnect(MachineId.Id, settings.AppId);
                if (disconnected)
                {
                    notifyUser?.Invoke(false, Properties.Resources.BalloonLicenseDisconnected, null);
                    // Cleared and saved before the slave app is told, so the stored settings
                    // already show no license even if that command then throws.
                    settings.SetLicense(SkrLicense.Empty);
                    settings.ApplyUpdates();

                    var cmd = new SetProSlaveAppCommand(velreTixController, false);
                    await cmd.Execute();
                }
                else
                {
                    notifyUser?.Invoke(true, Properties.Resources.BalloonFailedToDisconnectLicense, CommonActions.OpenSupportPage);
                }
                result = true;

            }
            catch (Exception ex)
            {
                AppLogger.Logger.Error(ex);

                notifyUser?.Invoke(true, Properties.Resources.BalloonFailedToDisconnectLicense, CommonActions.OpenSupportPage);
                result = false;
            }

            AppLogger.Logger.Info(GetType().Name + ": End");

            return result;
        }
    }
}
