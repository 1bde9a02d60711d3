/*
 * Builds a sample hint for the designer from a fresh overlay view model and the screenshot icon
 * resource.
 */
using System;

namespace Dalvator
{
    public partial class SelectionHintObjectVMDesignFactory : DesignFactory<SelectionHintObjectVM>
    {
        public override SelectionHintObjectVM Create(IServiceProvider sp)
        {
            return new SelectionHintObjectVM(new OverlayWindowVM(new OverlayWindowStateManager(), new AreaSelectionManager(), null, 1, default, null), "Icon.Screenshot");
        }
    }
}
