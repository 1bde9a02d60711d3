/*
 * Null-tolerant helpers that run a relay command only when it exists and CanExecute accepts the
 * same parameter; the non-generic form passes null.
 */
using CommunityToolkit.Mvvm.Input;

namespace Dalvator;

public static class RelayCommandExtensions
{
    public static void ExecuteIfCan<T>(this IRelayCommand<T>? command, T parameter)
    {
        if (command is {} && command.CanExecute(parameter))
        {
            command.Execute(parameter);
        }
    }

    public static void ExecuteIfCan(this IRelayCommand? command)
    {
        if (command is {} && command.CanExecute(null))
        {
            command.Execute(null);
        }
    }
}
