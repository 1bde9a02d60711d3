using System.ComponentModel;
using System.Windows;

namespace Dalvator;

/// <summary>
/// Can be closed with ForceClose() only.
/// </summary>
public class ForceClosableWindow : FramelessWindow
{
    private bool forceClose;

    public void ForceClose()
    {
        forceClose = true;
        Close();
    }

    protected override void OnClosing(CancelEventArgs e)
    {
        base.OnClosing(e);
        // Cancels every close except one started by ForceClose.
        e.Cancel = !forceClose;
    }
}
