using VelreTix.Common;
using VelreTix.SkrSlaveApp;
using System;
using System.Threading.Tasks;

namespace VelreTix
{
    /// <summary>
    /// Stops the recording. Failures are shown as a general error and logged, never rethrown.
    /// </summary>
    class StopRecordingAndSaveVideoUseCase
    {
        IIPCProxy _videoModule;

        public StopRecordingAndSaveVideoUseCase(IIPCProxy videoModule)
        {
            _videoModule = videoModule;
        }

        internal async Task Execute()
        {
            AppLogger.Logger.Info($"{GetType().Name}: Start");

            try
            {
                await new StopVideoSlaveAppCommand(_videoModule).Execute();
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
