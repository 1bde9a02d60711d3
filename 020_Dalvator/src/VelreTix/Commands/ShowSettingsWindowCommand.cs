/*
 * Brings the settings window to the front and optionally opens a tab. The handler reuses one
 * injected window: it shows the window if hidden, restores it from minimized and activates it. It
 * then runs the view model's tab command through ExecuteIfCan.
 */
using MediatR;

namespace VelreTix.Commands;

public class ShowSettingsWindowCommand : IRequest<Unit>
{
    public bool SwitchToBuyProTab { get; }

    public bool SwitchToAboutTab { get; }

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

        if (settingsWindow.WindowState == System.Windows.WindowState.Minimized)
        {
            settingsWindow.WindowState = System.Windows.WindowState.Normal;
        }

        settingsWindow.Activate();

        var settingsVM = settingsWindow.DataContext as SettingsWindowVM;

        // Buy Pro is checked first, so it wins when both flags are set; with neither flag the
        // current tab stays.
        if (request.SwitchToBuyProTab)
        {
            settingsVM.SwitchToBuyProTabCommand.ExecuteIfCan();
        }
        else if (request.SwitchToAboutTab)
        {
            settingsVM.SwitchToAboutTabCommand.ExecuteIfCan();
        }

        return Unit.Task;
    }
}
