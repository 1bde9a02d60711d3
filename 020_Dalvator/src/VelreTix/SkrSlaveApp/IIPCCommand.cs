/*
 * Command run over IPC, with an upper bound on its execution time.
 */
using System;
using System.Threading.Tasks;

namespace VelreTix.SkrSlaveApp
{
    public interface IIPCCommand
    {
        TimeSpan MaxExecutionTime { get; }

        Task Execute();
    }
}
