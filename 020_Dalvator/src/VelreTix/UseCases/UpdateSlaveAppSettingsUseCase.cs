/*
 * Sends the whole Settings object to the child app as the one argument of skrcmd_reload_settings,
 * without waiting for a reply. Any exception is logged and shown as the general error message.
 */
using Newtonsoft.Json;
using VelreTix.Properties;
using System;
using System.Text;
using System.Threading.Tasks;

namespace VelreTix.UseCases
{
    /// <summary>
    /// Send update settings command to slave app if it is available
    /// </summary>
    public class UpdateSlaveAppSettingsUseCase
    {
        private IIPCProxy controller;
        private readonly Settings _settings;

        public UpdateSlaveAppSettingsUseCase(IIPCProxy controller, Settings settings)
        {
            this.controller = controller;
            _settings = settings;
        }

        public async Task Execute()
        {
            AppLogger.Logger.Info($"{GetType().Name}: Start");
            try
            {
                var json = JsonConvert.SerializeObject(_settings, Formatting.Indented);
                // Base64 turns the indented JSON, with its quotes and line breaks, into one field
                // made only of letters, digits, '+', '/' and '='.
                var encodedSettings = Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
                await controller.SendCommand("skrcmd_reload_settings", new() { encodedSettings });
            }
            catch (Exception e)
            {
                CommonActions.NotifyUser?.Invoke(true, Resources.ErrorGeneralMessage, CommonActions.OpenSupportPage);
                AppLogger.Logger.Error($"\n{e}");
            }
            AppLogger.Logger.Info($"{GetType().Name}: End");
        }
    }
}
