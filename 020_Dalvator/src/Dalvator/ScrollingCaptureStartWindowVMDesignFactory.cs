/*
 * Builds the start window's view model for design time, resolving other dependencies from the
 * provider but passing a newly constructed OverlayWindowStateManager.
 */
#region

using System;
using Microsoft.Extensions.DependencyInjection;

#endregion

namespace Dalvator;

public sealed class ScrollingCaptureStartWindowVMDesignFactory : DesignFactory<ScrollingCaptureStartWindowVM>
{
    public override ScrollingCaptureStartWindowVM Create(IServiceProvider sp)
    {
        return ActivatorUtilities.CreateInstance<ScrollingCaptureStartWindowVM>(sp, new OverlayWindowStateManager());
    }
}
