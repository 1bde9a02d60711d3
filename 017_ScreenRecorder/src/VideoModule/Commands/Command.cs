/*
 * Base for parsed commands that holds only the command kind; argument-free commands are built as a
 * plain instance of it.
 */
using VideoModuleContract;

namespace VideoModule.Commands
{
    internal class Command
    {
        public VideoModuleCommand Kind { get; }

        public Command(VideoModuleCommand kind) => Kind = kind;
    }
}
