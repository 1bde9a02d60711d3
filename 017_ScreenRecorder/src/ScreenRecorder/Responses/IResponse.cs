/*
 * Common contract for anything sent back, identified by its name.
 */
namespace ScreenRecorder.Responses
{
    public interface IResponse
    {
        string Name { get; }
    }
}
