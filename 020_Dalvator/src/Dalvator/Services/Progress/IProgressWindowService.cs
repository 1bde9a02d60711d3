/*
 * Opens a progress session owned by a WPF Window or a raw window handle, optionally tied to an
 * external token.
 */
using System;
using System.Threading;
using System.Windows;

namespace Dalvator.Services.Progress;

public interface IProgressWindowService
{
    IProgressSession TryShow(string message, bool showUi, Window owner = null, CancellationToken externalToken = default);

    IProgressSession TryShow(string message, bool showUi, nint ownerHwnd, CancellationToken externalToken = default);
}
