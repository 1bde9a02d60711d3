/*
 * Command that carries no data and is identified by its name.
 */
namespace ScreenRecorder.Commands
{
    public class TogglePauseCommand : ICommand
    {
        public string Name => "togglePause";


        public TogglePauseCommand() { }
    }
}
