/*
 * Holds the disk name to display and raises CloseRequested when the generated CloseCommand runs;
 * with no subscriber the command does nothing.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Dalvator
{
    public partial class VideoRecordingLowDiskSpaceWindowVM : LocalizableObservableObject
    {
        public string DiskName { get; }

        public event EventHandler CloseRequested;

        public VideoRecordingLowDiskSpaceWindowVM(string diskName)
        {
            DiskName = diskName;
        }

        [RelayCommand]
        private void Close()
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
