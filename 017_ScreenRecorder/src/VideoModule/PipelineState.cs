/*
 * Lists the three states a recording pipeline can be in: stopped, running or paused.
 */
namespace VideoModule
{
    internal enum PipelineState
    {
        Stopped,
        Running,
        Paused,
    }
}
