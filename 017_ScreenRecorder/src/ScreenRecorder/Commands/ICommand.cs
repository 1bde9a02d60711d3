/*
 * Common contract for parsed commands, exposing only their protocol name.
 */
namespace ScreenRecorder.Commands
{
    public interface ICommand
    {
        string Name { get; }
    }
}
