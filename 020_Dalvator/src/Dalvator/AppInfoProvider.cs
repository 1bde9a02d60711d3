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
            // Takes the first informational version; Version.Parse throws on null or on suffixes
            // like "-beta" or "+hash", which would fail construction.
            var informationalVersion = Assembly.GetExecutingAssembly().GetCustomAttributes<AssemblyInformationalVersionAttribute>().Select(x => x.InformationalVersion).FirstOrDefault();

            this.Version = Version.Parse(informationalVersion);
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
