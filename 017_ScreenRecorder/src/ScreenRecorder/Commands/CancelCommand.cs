/*
 * Command that carries no data and is identified by its name.
 */
namespace ScreenRecorder.Commands
{
    public class CancelCommand : ICommand
    {
        public string Name => "cancel";


        public CancelCommand() { }
    }
}
