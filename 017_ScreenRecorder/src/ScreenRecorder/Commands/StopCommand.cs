/*
 * Command that carries no data and is identified by its name.
 */
namespace ScreenRecorder.Commands
{
    public class StopCommand : ICommand
    {
        public string Name => "stop";


        public StopCommand() { }
    }
}
