/*
 * Pairs the scrrec child process with its own pipe server. Incoming messages are split on '|'
 * without decoding, so "ok|true" yields the fields "ok" and "true".
 */
using System.Collections.Generic;
using System.Linq;

namespace VelreTix.SkrChildApp
{
    internal class VideoModuleAppProxy : ChildAppProxyBase
    {
        public VideoModuleAppProxy() : base(
            new VideoModuleChildProcess(),
            new VideoModulePipeServer())
        { }

        public override char Delimiter => '|';
        public override string Name => "Video Module";
        public override string IncommingCommandPrefix => "event";

        protected override List<string> ExtractMessageFields(string message)
        {
            return message.Split(Delimiter).ToList();
        }
    }
}
