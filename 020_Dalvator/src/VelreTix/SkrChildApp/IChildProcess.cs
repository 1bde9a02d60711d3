using System.IO.Pipes;

namespace VelreTix.SkrChildApp
{
    /// <summary>
    /// Starting the child process is separate from connecting to it.
    /// </summary>
    public interface IChildProcess
    {
        /// <summary>
        /// Запустить дочерний процесс.
        /// </summary>
        void StartProcess();
    }
}
