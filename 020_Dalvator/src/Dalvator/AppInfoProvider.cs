using System;
using System.Linq;
using System.Reflection;
using Microsoft.Extensions.Logging;
using Dalvator.Common;

namespace Dalvator
{
    [AnyThread]
    public class AppInfoProvider
    {
        public static bool IsDalvator => false;
        public static bool IsSolvivio => true;

        public AppInfoProvider(
            Settings settings,
            ILogger<AppInfoProvider>? logger
        )
        {
            // Takes the first informational version and drops any suffix like "-beta" or "+hash";
            // Version.Parse still throws on null, which would fail construction.
            var informationalVersion = Assembly.GetExecutingAssembly().GetCustomAttributes<AssemblyInformationalVersionAttribute>().Select(x => x.InformationalVersion).FirstOrDefault();

            this.Version = Version.Parse(informationalVersion?.Split('-', '+')[0]);
            this.AppId = settings.AppId;

            if (logger != null)
            {
                logger.LogInformation("AppId: {appId}", this.AppId);
            }
        }

        public Version Version { get; }
        public string AppId { get; }
    }
}
