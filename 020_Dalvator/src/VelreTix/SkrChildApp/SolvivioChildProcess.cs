/*
 * Supplies the child executable named by Constants.SLAVE_APP_NAME, located in the skrsl folder
 * next to the running assembly.
 */
using System.IO;
using System.Reflection;

namespace VelreTix.SkrChildApp
{
    internal class SolvivioChildProcess : ChildProcessBase, IChildProcess
    {
        public override string ProcessName => Constants.SLAVE_APP_NAME;

        public override string ProcessPath
            => Path.Combine(
                Path.Combine(
                    Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "skrsl"), ProcessName);
    }
}
