/*
 * Command names; FormatEnum writes the member name, and ReadEnum parses it back ignoring case.
 */
namespace VideoModuleContract
{
    public enum VideoModuleCommand
    {
        start,
        setAudioDevice,
        togglePause,
        stop,
        cancel,
        audioLevelStart,
        audioLevelStop,
        screenshot,
        captureStart,
        captureGetFrame,
        captureStop,
        terminate,
    }
}
