/*
 * TraceListener that, once constructed, adds itself to WPF's data-binding trace source, sets that
 * source to Error level and sends each traced event to an ILogger. Write and WriteLine output is
 * dropped.
 */
using System.Diagnostics;
using Microsoft.Extensions.Logging;

namespace Dalvator
{
    [UIThread]
    public sealed class WpfBindingErrorLogger : TraceListener
    {
        private readonly ILogger logger;
        
        public WpfBindingErrorLogger(ILogger<WpfBindingErrorLogger> logger)
        {
            this.logger = logger;
            PresentationTraceSources.Refresh();
            TraceSource ts = PresentationTraceSources.DataBindingSource;
            ts.Listeners.Add(this);
            ts.Switch.Level = SourceLevels.Error;
        }
        
        public override void TraceEvent(TraceEventCache? eventCache, string source, TraceEventType eventType, int id, string? message)
        {
            // Logged at Error whatever eventType says, with the id and the message as structured
            // fields.
            logger.LogError("WPF binding error {id}: {message}", id, message);
        }
        
        public override void TraceEvent(TraceEventCache? eventCache, string source, TraceEventType eventType, int id, string format, params object?[]? args)
        {
            // Formats only when arguments are present, so a message with literal braces and no
            // arguments passes through unchanged instead of throwing FormatException.
            TraceEvent(eventCache, source, eventType, id, args is { Length: > 0 } ? string.Format(format, args) : format);
        }
        
        public override void Write(string? message)     {}
        public override void WriteLine(string? message) {}
    }
}
