using VelreTix.Common;
using VelreTix.SkrSlaveApp;
using System;
using System.Threading.Tasks;

namespace VelreTix
{
    /// <summary>
    /// Cancels the recording. Failures are shown as a general error and logged, never rethrown.
    /// </summary>
    class CancelRecordingAndDeleteVideoUseCase
    {
        IIPCProxy _videoModule;

        public CancelRecordingAndDeleteVideoUseCase(IIPCProxy videoModule)
        {
            _videoModule = videoModule;
        }

        internal async Task Execute()
        {
            AppLogger.Logger.Info($"{GetType().Name}: Start");
            try
            {
                await new CancelVideoSlaveAppCommand(_videoModule).Execute();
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
