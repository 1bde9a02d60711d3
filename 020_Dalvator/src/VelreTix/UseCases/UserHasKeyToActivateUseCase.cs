/*
 * Lets the user enter a license key and activate it. After the key dialog closes with OK,
 * ActivateLicenseKeyUseCase runs while a modal progress form waits for its OperationCompleted
 * event. A non-empty license is stored and applied, the UI is switched to pro, and the child app
 * gets SetProSlaveAppCommand. Errors anywhere are logged and shown as the general message.
 */
using VelreTix.Forms;
using VelreTix.Properties;
using VelreTix.SkrSlaveApp;
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace VelreTix.UseCases
{
    /// <summary>
    /// Use case for activating license and receiving PRO features using a license key.
    /// </summary>
    public class UserHasKeyToActivateUseCase
    {
        private SettingsForm parent;
        private Settings settings;
        private IIPCProxy controller;

        public UserHasKeyToActivateUseCase(SettingsForm parent, Settings settings, IIPCProxy controller)
        {
            this.parent = parent;
            this.settings = settings;
            this.controller = controller;
        }

        public async Task Execute()
        {
            AppLogger.Logger.Info($"{GetType().Name}: Start");
            try
            {
                await _Execute();
            }
            catch (Exception e)
            {
                AppLogger.Logger.Error(e);
                CommonActions.NotifyUser?.Invoke(true, Resources.ErrorGeneralMessage, CommonActions.OpenSupportPage);
            }
            AppLogger.Logger.Info($"{GetType().Name}: End");
        }

        private async Task _Execute()
        {
            var keyForm = new LicenseKeyActivationForm();
            keyForm.ShowDialog(parent);

            if (keyForm.DialogResult == DialogResult.OK)
            {
                var key = keyForm.Key;
                var compID = MachineId.Id;

                // An empty key or machine id ends the flow silently, before any request is sent.
                if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(compID))
                {
                    return;
                }


                var progressForm = new ProgressForm();
                var uc = new ActivateLicenseKeyUseCase(settings, key, compID);

                uc.OperationCompleted += () =>
                {
                    // Invoke runs Close on the form's own thread, as required when the event is
                    // raised from another thread.
                    if (progressForm.Visible)
                    {
                        progressForm.Invoke(new Action(progressForm.Close));
                    }
                };

                var task = uc.Execute();
                // The task starts before the dialog. If it has already finished, no progress form
                // is shown; otherwise ShowDialog blocks here until OperationCompleted closes it.
                if (!task.IsCompleted)
                {
                    progressForm.ShowDialog(parent);
                }

                var license = await task;

                // SkrLicense.Empty stands for no license, so nothing is saved and pro stays off.
                if (license != SkrLicense.Empty)
                {
                    settings.SetLicense(license);
                    settings.ApplyUpdates();
                    CommonActions.OnUpdateUIWithProSubscription?.Invoke(isPro: true);
                    await new SetProSlaveAppCommand(controller, ProStatus.Active).Execute();
                }
            }
        }
    }
}
