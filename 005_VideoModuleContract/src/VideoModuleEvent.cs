/*
 * Event names; like the commands, their text form is the member name.
 */
namespace VideoModuleContract
{
    public enum VideoModuleEvent
    {
        recordingProgress,
        audioDeviceFailed,
        audioLevel,
        speechActivity,
    }
}
