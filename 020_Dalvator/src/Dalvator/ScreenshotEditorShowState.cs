/*
 * Holds the flag that decides whether editing panels appear, raising ShouldShowChanged whenever
 * the flag changes. SetShouldShow raises the event only when the value differs, while
 * ToggleShouldShow flips the flag and raises the event on every call.
 */
using System;

namespace Dalvator
{
    public class ScreenshotEditorShowState
    {
        public bool ShouldShow { get; private set; }

        public event EventHandler? ShouldShowChanged;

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
            ShouldShow = !ShouldShow;
            ShouldShowChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
