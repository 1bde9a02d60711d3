/*
 * Renders exceptions through NLog's standard exception renderer, with the current thread's UI
 * culture set to invariant during rendering. Any text that depends on the UI culture therefore
 * comes out in the invariant culture.
 */
using System.Globalization;
using System.Text;
using NLog;
using NLog.LayoutRenderers;

namespace Logging;

[LayoutRenderer(Name)]
public class InvariantCultureExceptionLayoutRenderer : ExceptionLayoutRenderer
{
    public const string Name = "exceptionInvariant";

    protected override void Append(StringBuilder builder, LogEventInfo logEvent)
    {
        var thread = System.Threading.Thread.CurrentThread;
        var previousCulture = thread.CurrentUICulture;
        thread.CurrentUICulture = CultureInfo.InvariantCulture;

        // The finally block restores the caller's UI culture even if base rendering throws.
        try
        {
            base.Append(builder, logEvent);
        }
        finally
        {
            thread.CurrentUICulture = previousCulture;
        }
    }
}
