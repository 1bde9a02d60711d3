/*
 * View model for the action panel. It exposes localized tooltips with each action's keyboard
 * shortcut appended, and five RelayCommand-generated commands that each raise ActionSelected with
 * their matching action. It performs no action itself; a subscriber decides what upload, copy,
 * print, save and close do. With no subscriber, a command does nothing.
 */
using CommunityToolkit.Mvvm.Input;
using Dalvator.Properties;
using System;

namespace Dalvator
{
	public partial class ScreenshotEditingActionWindowVM : LocalizableObservableObject
    {
        /// <summary>
        /// Rebuilt on each read, so it follows the current Resources culture. The shortcut text is
        /// fixed and not localized.
        /// </summary>
        public string UploadToCloudToolTip => $"{Resources.ScreenshotEditing_UploadToCloudToolTip} (Enter)";

        public string CopyToClipboardToolTip => $"{Resources.ScreenshotEditing_CopyToClipboardToolTip} (Ctrl+C, Ctrl+Insert)";

        public string PrintToolTip => $"{Resources.ScreenshotEditing_PrintToolTip} (Ctrl+P)";

        public string SaveToFileToolTip => $"{Resources.ScreenshotEditing_SaveToFileToolTip} (Ctrl+S)";

        public string CloseToolTip => $"{Resources.ScreenshotEditing_CloseToolTip} (Esc)";

        public event EventHandler<ScreenshotEditingActionSelectedEventArgs>? ActionSelected;

        /// <summary>
        /// The toolkit generates UploadToCloudCommand from this method.
        /// </summary>
        [RelayCommand]
        private void UploadToCloud()
        {
            ActionSelected?.Invoke(this, new ScreenshotEditingActionSelectedEventArgs(ScreenshotEditingAction.UploadToCloud));
		}

        [RelayCommand]
        private void CopyToClipboard()
        {
            ActionSelected?.Invoke(this, new ScreenshotEditingActionSelectedEventArgs(ScreenshotEditingAction.CopyToClipboard));
        }

        [RelayCommand]
        private void Print()
        {
            ActionSelected?.Invoke(this, new ScreenshotEditingActionSelectedEventArgs(ScreenshotEditingAction.Print));
        }

        [RelayCommand]
        private void SaveToFile()
        {
            ActionSelected?.Invoke(this, new ScreenshotEditingActionSelectedEventArgs(ScreenshotEditingAction.SaveToFile));
        }

        [RelayCommand]
        private void Close()
        {
            ActionSelected?.Invoke(this, new ScreenshotEditingActionSelectedEventArgs(ScreenshotEditingAction.Close));
        }
    }
}
