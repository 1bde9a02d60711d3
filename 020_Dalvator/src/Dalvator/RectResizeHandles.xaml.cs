using System.Windows.Controls;

namespace Dalvator;

public partial class RectResizeHandles : UserControl
{
    public RectResizeHandles()
    {
        InitializeComponent();
    }
}
