/*
 * Writes each exception in the logged chain that carries a recognizable error code as
 * "FullTypeName=code", joined by "; ". The chain is walked from the outer exception inward, and
 * exceptions without a code are left out. GetCode chooses the code by checking, in order, for a
 * Win32 native error, a WebException status, a Win32-style HRESULT, and finally any
 * ExternalException error code.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using NLog;
using NLog.Config;
using NLog.LayoutRenderers;

namespace Logging;

[LayoutRenderer(Name)]
[ThreadAgnostic]
public class ExceptionCodesLayoutRenderer : LayoutRenderer
{
    public const string Name = "exceptionCodes";
    private const uint Win32HResultPrefix = 0x8007;

    protected override void Append(StringBuilder builder, LogEventInfo logEvent)
    {
        // Writing the separator only after an entry has been emitted stops skipped exceptions from
        // leaving leading or doubled "; ".
        bool first = true;

        for (Exception? exception = logEvent.Exception; exception != null; exception = exception.InnerException)
        {
            string? code = GetCode(exception);
            if (code == null)
            {
                continue;
            }

            if (!first)
            {
                builder.Append("; ");
            }

            builder.Append(exception.GetType().FullName).Append('=').Append(code);
            first = false;
        }
    }

    private static string? GetCode(Exception exception)
    {
        switch (exception)
        {
            case Win32Exception w32:
                return w32.NativeErrorCode.ToString(CultureInfo.InvariantCulture);

            case WebException web:
                return web.Status.ToString();

            default:
                break;
        }

        // Win32Exception is matched above because it is itself an ExternalException. An HResult of
        // 0x80070005 shifts to 0x8007, so this returns "5".
        if ((exception.HResult >>> 16) == Win32HResultPrefix)
        {
            return (exception.HResult & 0xFFFF).ToString(CultureInfo.InvariantCulture);
        }

        if (exception is ExternalException ext)
        {
            // X8 prints negative codes as their two's-complement bits, so -1 becomes "0xFFFFFFFF".
            return "0x" + ext.ErrorCode.ToString("X8", CultureInfo.InvariantCulture);
        }

        return null;
    }
}
