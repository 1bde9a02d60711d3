using VelreTix.Common;
using System;

namespace VelreTix
{
    /// <summary>
    /// Turns known texts in the capture process log into specific messages. Any other log gets the
    /// default message.
    /// </summary>
    class SkrNotifyAboutSlaveAppErrorUseCase
    {
        string slaveAppLog;
        string defaultErrorMessage;
        Action _action;

        public SkrNotifyAboutSlaveAppErrorUseCase(string errorLogString, string defaultErrorMessage, Action action)
        {
            this.slaveAppLog = errorLogString;
            this.defaultErrorMessage = defaultErrorMessage;

            // A null action falls back to opening the support link.
            if (action is Action)
            {
                _action = action;
            }
            else
            {
                _action = () =>
                {
                    SystemBrowser.OpenLink(Properties.Resources.CustomerSupportLink);
                };
            }
        }

        internal void Execute()
        {
            // First match wins and matching is case-sensitive. The log string must not be null.
            if (slaveAppLog.Contains("Invalid video path"))
            {
                CommonActions.NotifyUser?.Invoke(true, Properties.Resources.ErrorSlaveInvalidVideoPath, _action);
            }
            else if (slaveAppLog.Contains("Failed to save screenshot"))
            {
                CommonActions.NotifyUser?.Invoke(true, Properties.Resources.ErrorSlaveInvalidScreenshotPath, _action);
            }
            else
            {
                CommonActions.NotifyUser?.Invoke(true, defaultErrorMessage, _action);
            }
        }
    }
}
