/*
 * View model for the AI panel: a localized OCR tooltip and a generated DoOcrCommand that raises
 * ActionSelected with the DoOcr action.
 */
using CommunityToolkit.Mvvm.Input;
using Dalvator.Properties;
using System;

namespace Dalvator
{
	public partial class ScreenshotEditingAiWindowVM : LocalizableObservableObject
    {
        public string DoOcrToolTip => Resources.ScreenshotEditing_DoOcrToolTip;

        public event EventHandler<ScreenshotEditingActionSelectedEventArgs>? ActionSelected;

        [RelayCommand]
        private void DoOcr()
        {
            ActionSelected?.Invoke(this, new ScreenshotEditingActionSelectedEventArgs(ScreenshotEditingAction.DoOcr));
		}
    }
}
