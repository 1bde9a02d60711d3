/*
 * Command that carries no data and is identified by its name.
 */
namespace ScreenRecorder.Commands
{
    public class PauseCommand : ICommand
    {
        public string Name => "pause";


        public PauseCommand() { }
    }
}
