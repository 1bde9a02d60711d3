/*
 * Brings the settings window to the front, showing it if it is hidden and restoring it if it is
 * minimized, then can ask its view model to switch to the purchase tab or the about tab.
 */
using Common;
using MediatR;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Dalvator.Commands;

public class ShowSettingsWindowCommand : IRequest<Unit>
{
    public bool SwitchToBuyProTab { get; }
    public bool SwitchToAboutTab { get; }

    /// <summary>
    /// Both flags default to false, which leaves the current tab as it is.
    /// </summary>
    public ShowSettingsWindowCommand(bool switchToBuyProTab = false, bool switchToAboutTab = false)
    {
        SwitchToBuyProTab = switchToBuyProTab;
        SwitchToAboutTab = switchToAboutTab;
    }
}

public class ShowSettingsWindowCommandHandler : IRequestHandler<ShowSettingsWindowCommand, Unit>
{
    private readonly SettingsWindow settingsWindow;

    public ShowSettingsWindowCommandHandler(SettingsWindow settingsWindow)
    {
        this.settingsWindow = settingsWindow;
    }

    public Task<Unit> Handle(ShowSettingsWindowCommand request, CancellationToken cancellationToken)
    {
        if (!settingsWindow.IsVisible)
        {
            settingsWindow.Show();
        }

        if (settingsWindow.WindowState == WindowState.Minimized)
        {
            settingsWindow.WindowState = WindowState.Normal;
        }

        settingsWindow.Activate();

        var vm = settingsWindow.DataContext as SettingsWindowVM;

        // The purchase tab wins when both flags are set; the about tab is chosen only when it is
        // the only one requested.
        if (request.SwitchToBuyProTab)
        {
            vm.SwitchToBuyProTabCommand.ExecuteIfCan();
        }
        else if (request.SwitchToAboutTab)
        {
            vm.SwitchToAboutTabCommand.ExecuteIfCan();
        }

        return Unit.Task;
    }
}
