/*
 * Contract for a pipe endpoint that sends command strings and raises events for connection changes
 * and responses.
 */
using System;
using System.Threading.Tasks;

namespace VelreTix
{
    public interface IPipeServer
    {
        string PipeName { get; }

        event EventHandler OnConnected;

        event EventHandler OnDisconnected;

        event EventHandler<string> OnResponse;

        Task StartAsync();

        Task SendAsync(string command);
    }
}
