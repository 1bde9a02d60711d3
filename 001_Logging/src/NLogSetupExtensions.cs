/*
 * Registers both custom renderers with NLog under their Name constants. This must run before
 * parsing any configuration that uses ${exceptionInvariant} or ${exceptionCodes}.
 */
using NLog;
using NLog.Config;

namespace Logging;

public static class NLogSetupExtensions
{
    public static ISetupExtensionsBuilder RegisterLayoutRenderers(this ISetupExtensionsBuilder builder) =>
        builder
            .RegisterLayoutRenderer<InvariantCultureExceptionLayoutRenderer>(InvariantCultureExceptionLayoutRenderer.Name)
            .RegisterLayoutRenderer<ExceptionCodesLayoutRenderer>(ExceptionCodesLayoutRenderer.Name);
}
