/*
 * Design-time view model giving the auto-clear slider a sample value and its label text.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Dalvator.Properties;

namespace Dalvator;

public partial class AutoClearUserControlDesignVM : LocalizableObservableObject
{
    [ObservableProperty]
    private double autoClearSliderValue = 3.0;

    public string AutoClearText
    {
        get
        {
            // Slider value 11 shows the off text; other values truncate, so 3.7 reads as 3
            // seconds.
            if (AutoClearSliderValue != 11.0)
            {
                return string.Format(Resources.VideoRecording_AutoClearDrawings_AfterSecondsText, ((int)AutoClearSliderValue));
            }
            return Resources.VideoRecording_AutoClearDrawings_OffText;
        }
    }
}
