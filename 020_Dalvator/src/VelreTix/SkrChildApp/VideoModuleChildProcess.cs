/*
 * Supplies scrrec.exe from the scrrec folder next to the running assembly; start, exit logging and
 * kill come from ChildProcessBase.
 */
using System.IO;
using System.Reflection;

namespace VelreTix.SkrChildApp
{
    internal class VideoModuleChildProcess : ChildProcessBase, IChildProcess
    {
        public override string ProcessName => "scrrec.exe";

        public override string ProcessPath
            => Path.Combine(
                Path.Combine(
                    Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "scrrec"), ProcessName);
    }
}
