#region

using System.Windows;

#endregion

namespace Dalvator;

/// <summary>
///     Interaction logic for ScrollingCaptureStartWindow.xaml
/// </summary>
public partial class ScrollingCaptureStartWindow
{
    /// <summary>
    /// The small start panel that begins a scrolling capture.
    /// </summary>
    public ScrollingCaptureStartWindow()
    {
        InitializeComponent();
    }
}
