/*
 * Holds whether the screenshot editor should be shown. SetShouldShow raises ShouldShowChanged only
 * when the value actually changes, while ToggleShouldShow always flips the value and raises the
 * event.
 */
using System;
using System.Windows.Controls;

namespace VelreTix
{
    public class ScreenshotEditorShowState
    {
        public bool ShouldShow { get; private set; }

        public event EventHandler ShouldShowChanged;

        public ScreenshotEditorShowState(bool shouldShow)
        {
            ShouldShow = shouldShow;
        }

        public void SetShouldShow(bool shouldShow)
        {
            if (ShouldShow != shouldShow)
            {
                ShouldShow = shouldShow;
                ShouldShowChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void ToggleShouldShow()
        {
            ShouldShow ^= true;
            ShouldShowChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
