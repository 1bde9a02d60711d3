/*
 * Command that carries no data and is identified by its name.
 */
namespace ScreenRecorder.Commands
{
    public class TerminateCommand : ICommand
    {
        public string Name => "terminate";


        public TerminateCommand() { }
    }
}
