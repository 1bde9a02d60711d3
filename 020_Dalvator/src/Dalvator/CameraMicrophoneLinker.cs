/*
 * Unmutes the microphone when a camera becomes the effective device. The constructor stores both
 * view models and subscribes to the camera view model's PropertyChanged event, and the handler
 * then writes to the audio view model.
 */
using System.ComponentModel;

namespace Dalvator;

/// <summary>
/// Linker between cameras and microphones that automatically checks the mute flag off
/// when a camera is selected.
/// </summary>
public class CameraMicrophoneLinker
{
    private readonly SelectCameraDevicesVM selectCameraDevicesVM;
    private readonly SelectAudioDevicesVM selectAudioDevicesVM;

    public CameraMicrophoneLinker(SelectCameraDevicesVM selectCameraDevicesVM, SelectAudioDevicesVM selectAudioDevicesVM)
    {
        this.selectCameraDevicesVM = selectCameraDevicesVM;
        this.selectAudioDevicesVM = selectAudioDevicesVM;

        selectCameraDevicesVM.PropertyChanged += SelectCameraDevicesVM_PropertyChanged;
    }

    private void SelectCameraDevicesVM_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Acts only when all of these hold: the effective camera id changed to a non-null value,
        // the input device is reported working, and it is currently muted. Clearing the camera, or
        // a muted device that is not working, leaves the flag untouched.
        if (
            e.PropertyName == nameof(SelectCameraDevicesVM.EffectiveCameraDeviceId)
            && selectCameraDevicesVM.EffectiveCameraDeviceId != null
            && selectAudioDevicesVM.IsActualInputAudioDeviceWorking
            && selectAudioDevicesVM.IsInputAudioDeviceMuted
        )
        {
            selectAudioDevicesVM.IsInputAudioDeviceMuted = false;
        }
    }
}
