/*
 * Pipe server for the main child app, named SolvivioSlavePipe.
 */
namespace VelreTix.SkrChildApp
{
    internal class SolvivioPipeServer : SkrPipeServerBase
    {
        public override string PipeName => "SolvivioSlavePipe";
    }
}
