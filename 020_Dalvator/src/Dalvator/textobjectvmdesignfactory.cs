/*
 * Builds a sample text object for the designer at (20, 10) in green. Thickness 20 maps to font
 * size 34.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Dalvator
{
    public partial class TextObjectVMDesignFactory : DesignFactory<TextObjectVM>
    {
        public override TextObjectVM Create(IServiceProvider sp)
        {
            // Setting Text in the initializer runs OnTextChanged with no old value, so an add
            // entry is registered.
            return new TextObjectVM(new OverlayWindowVM(new OverlayWindowStateManager(), new AreaSelectionManager(), null, 1, default, null), new OverlayWindowStateManager(), new SelectionManager(), new UndoManager(null), 20, Colors.Green)
            {
                Point = new Point(20, 10),
                Text = "Test",
                SelectionVisible = true
            };
        }
    }
}
