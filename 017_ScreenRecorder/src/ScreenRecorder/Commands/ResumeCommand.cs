/*
 * Command that carries no data and is identified by its name.
 */
namespace ScreenRecorder.Commands
{
    public class ResumeCommand : ICommand
    {
        public string Name => "resume";


        public ResumeCommand() { }
    }
}
