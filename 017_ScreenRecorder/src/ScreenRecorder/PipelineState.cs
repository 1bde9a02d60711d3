/*
 * Lifecycle states of the recording pipeline: stopped, running or paused.
 */
namespace ScreenRecorder
{
    public enum PipelineState
    {
        Stopped,
        Running,
        Paused
    }
}
