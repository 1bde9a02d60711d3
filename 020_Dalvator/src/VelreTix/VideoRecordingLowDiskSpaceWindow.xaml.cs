/*
 * A dialog warns about low disk space, showing a disk name from its view model, and closes on its
 * button. Once its native handle exists, it sets a display affinity that excludes the window from
 * screen capture.
 */
using System;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using Windows.Win32;
using Windows.Win32.UI.WindowsAndMessaging;
using System.Windows.Interop;

namespace VelreTix;
/// <summary>
/// Interaction logic for VideoRecordingLowDiskSpaceWindow.xaml
/// </summary>
public partial class VideoRecordingLowDiskSpaceWindow : Window
{
    public VideoRecordingLowDiskSpaceWindow()
    {
        InitializeComponent();
    }

    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);

        var hwnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
        // This has to run in OnSourceInitialized, because the HWND does not exist before then.
        PInvoke.SetWindowDisplayAffinity(new Windows.Win32.Foundation.HWND(hwnd), WINDOW_DISPLAY_AFFINITY.WDA_EXCLUDEFROMCAPTURE);
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }
}

public partial class VideoRecordingLowDiskSpaceWindowVM(string diskName) : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
{
    [ObservableProperty]
    public string diskName = diskName;
}
/// <summary>
/// Fixed drive name, so the view model can be created without arguments.
/// </summary>
public class VideoRecordingLowDiskSpaceWindowDesignVM()
    : VideoRecordingLowDiskSpaceWindowVM(@"C:\");
