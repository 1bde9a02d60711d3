/*
 * View model for the start window: the generated StartCommand calls StartCapture on the injected
 * OverlayWindowStateManager, and StartToolTip returns localized text from resources.
 */
#region

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Dalvator.Properties;

#endregion

namespace Dalvator;

public partial class ScrollingCaptureStartWindowVM : LocalizableObservableObject
{
    private readonly OverlayWindowStateManager stateManager;

    public ScrollingCaptureStartWindowVM(OverlayWindowStateManager stateManager)
    {
        this.stateManager = stateManager;
    }

    [RelayCommand]
    private void Start()
    {
        stateManager.StartCapture();
    }

    public string StartToolTip => Resources.ScrollingCapture_StartToolTip;
}
