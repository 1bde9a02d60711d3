/*
 * Design-time factory returning a TextObjectVM that shows "Test" at (20,10) with its selection
 * visible, built on fresh standalone collaborators.
 */
using VelreTix.Log;

namespace VelreTix;

public class TextObjectVMDesignFactory : DesignFactory<TextObjectVM>
{
    public override TextObjectVM Create(IServiceProvider sp)
    {
        return new TextObjectVM(new OverlayWindowVM(new OverlayWindowStateManager(), new AreaSelectionManager(), null, 1d, default, null),
                                new OverlayWindowStateManager(), 
                                new SelectionManager(), 
                                new UndoManager(null), 
                                20, 
                                System.Windows.Media.Colors.Green) 
        {
            // Set after the constructor runs, so these replace any defaults it assigns.
            Point = new System.Windows.Point(20, 10), 
            Text = "Test", 
            SelectionVisible = true
        };
   }
}
