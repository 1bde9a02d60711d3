/*
 * Argument-free command named "captureStop" that carries no other data.
 */
namespace ScreenRecorder.Commands
{
    public class CaptureStopCommand : ICommand
    {
        public string Name => "captureStop";

        public CaptureStopCommand()
        { }
    }
}
