/*
 * Design-time factory returning a SelectionHintObjectVM built on a fresh overlay view model with
 * the "Icon.Screenshot" argument.
 */
using VelreTix.Log;
using System.Windows;

namespace VelreTix;

public class SelectionHintObjectVMDesignFactory : DesignFactory<SelectionHintObjectVM>
{
   public override SelectionHintObjectVM Create(IServiceProvider sp)
   {
       return new SelectionHintObjectVM(new OverlayWindowVM(new OverlayWindowStateManager(), new AreaSelectionManager(), null, 1d, default, null), "Icon.Screenshot", null);
   }
}
