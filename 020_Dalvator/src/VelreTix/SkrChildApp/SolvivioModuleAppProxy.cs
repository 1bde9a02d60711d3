using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace VelreTix.SkrChildApp
{
    /// <summary>
    /// "Main" library - solvivio module, consists of :
    /// * clipboard to image application
    /// * image editor
    /// * screenshot region selector
    /// </summary>
    internal class SolvivioModuleAppProxy : ChildAppProxyBase
    {
        public SolvivioModuleAppProxy() : base(
            new SolvivioChildProcess(),
            new SolvivioPipeServer())
        { }
        public override char Delimiter => ';';
        public override string Name => "Solvivio Module";
        public override string IncommingCommandPrefix => "command";

        /// <summary>
        /// Messages from this module arrive as Base64 of UTF-8 text and are decoded before
        /// splitting on ';'. Input that is not valid Base64 throws.
        /// </summary>
        protected override List<string> ExtractMessageFields(string message)
        {
            message = Encoding.UTF8.GetString(Convert.FromBase64String(message));
            return message.Split(Delimiter).ToList();
        }
    }
}
