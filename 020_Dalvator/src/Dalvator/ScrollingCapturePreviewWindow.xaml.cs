/*
 * Code-behind for the preview window: it loads its XAML and overrides ExcludeFromCapture to return
 * true.
 */
#region

using System.Windows;

#endregion

namespace Dalvator;

/// <summary>
///     Interaction logic for ScrollingCapturePreviewWindow.xaml
/// </summary>
public partial class ScrollingCapturePreviewWindow
{
    public ScrollingCapturePreviewWindow()
    {
        InitializeComponent();
    }

    protected override bool ExcludeFromCapture => true;
}
