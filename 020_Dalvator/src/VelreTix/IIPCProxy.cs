/*
 * Contract for a channel to a child process: it starts the process, sends commands with arguments,
 * awaits tagged results within a time limit and dispatches incoming commands to registered
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelreTix
{
    public interface IIPCProxy
    {
        string Name { get; }

        void RunAsync();

        Task SendCommand(string command, List<string> arguments);

        Task<string[]> ReceiveCommandResult(string resultTag, TimeSpan maxExecutionTime);

        void RegisterHandler(string incomingCommand, Action<string[]> handler);

        event EventHandler OnChildDisconnected;

        event EventHandler OnChildConnected;

        event Action OnFailedToRunChildProcess;
    }
}
