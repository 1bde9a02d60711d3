/*
 * Opens a new update-check window each time, first closing any previous one that is still loaded.
 */
using MediatR;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Dalvator.Commands;

public class ShowAppUpdateCheckWindowCommand : IRequest<Unit>
{
}

public class ShowAppUpdateCheckWindowCommandHandler : IRequestHandler<ShowAppUpdateCheckWindowCommand, Unit>
{
    private readonly AppUpdateCheckWindowVM appUpdateCheckWindowVM;

    /// <summary>
    /// Static, so every handler instance shares the last window that was opened.
    /// </summary>
    private static Window window;

    public ShowAppUpdateCheckWindowCommandHandler(AppUpdateCheckWindowVM appUpdateCheckWindowVM)
    {
        this.appUpdateCheckWindowVM = appUpdateCheckWindowVM;
    }

    public Task<Unit> Handle(ShowAppUpdateCheckWindowCommand request, CancellationToken cancellationToken)
    {
        var currentWindow = window;

        // A window that was closed or never loaded is skipped; only a loaded one is closed before
        // it is replaced.
        if (currentWindow?.IsLoaded == true)
        {
            currentWindow.Close();
        }

        currentWindow = new AppUpdateCheckWindow(appUpdateCheckWindowVM);
        window = currentWindow;

        currentWindow.Show();

        return Unit.Task;
    }
}
