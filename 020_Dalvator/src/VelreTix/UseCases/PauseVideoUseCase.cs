/*
 * Toggles pause on the video module. It sends togglePause, waits up to five seconds for the reply
 * with the same tag, and passes the reported state to the recording UI. Every failure, including a
 * null reply, is caught, logged and shown to the user as the general error message.
 */
using VelreTix.SkrChildApp;
using VelreTix.UseCases.Tools;
using System;
using System.Collections.Generic;

namespace VelreTix.UseCases
{
    public class PauseVideoUseCase
    {
        IIPCProxy controller;

        public PauseVideoUseCase(IIPCProxy controller)
        {
            this.controller = controller;
        }

        internal async System.Threading.Tasks.Task Execute()
        {
            AppLogger.Logger.Info($"{GetType().Name}: Start");
            try
            {
                await controller.SendCommand("togglePause", new List<string>());

                var res = await controller.ReceiveCommandResult("togglePause", TimeSpan.FromSeconds(5));

                if (res != null)
                {
                    AppLogger.Logger.Info($"PauseVideoCommand ended: {string.Join("|", res)}");
                    // A reply such as "ok" followed by "True" sets the paused state; a shorter
                    // reply, another status or an unparsable flag is only logged.
                    if (res.Length > 1 && res[0].ToLower() == "ok" && bool.TryParse(res[1], out bool isPaused))
                    {
                        VideoRecordingUI.Instance.SetPauseState(isPaused);
                    }
                }
                else
                {
                    AppLogger.Logger.Info($"PauseVideoCommand ended: null");
                    throw new Exception("PauseVideoCommand must return value, but returned null");
                }

            }
            catch (Exception e)
            {
                CommonActions.NotifyUser?.Invoke(true, Properties.Resources.ErrorGeneralMessage, CommonActions.OpenSupportPage);
                AppLogger.Logger.Error($"\n{e}");
            }

            AppLogger.Logger.Info($"{GetType().Name}: End");
        }
    }
}
