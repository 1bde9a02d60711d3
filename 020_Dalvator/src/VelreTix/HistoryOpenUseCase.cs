using VelreTix.Common;
using System;
using System.Configuration;

namespace VelreTix
{
    class HistoryOpenUseCase
    {
        string _appId;

        public HistoryOpenUseCase(string appId)
        {
            _appId = appId;
        }

        internal void Execute()
        {
            AppLogger.Logger.Info($"{GetType().Name}: Start");

            // The relative part resolves against BaseUrl under normal URI rules. BaseUrl needs a
            // trailing slash to keep its last path segment.
            SystemBrowser.OpenLink(new Uri(new Uri(ConfigurationManager.AppSettings["BaseUrl"]), "my?appId=" + _appId).ToString());

            AppLogger.Logger.Info($"{GetType().Name}: End");
        }
    }
}
