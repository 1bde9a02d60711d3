/*
 * Shows the update-check window without blocking. The window reference is static, so it is shared
 * by all handler instances. A window that is still loaded is closed before a new one is built on
 * the same view model, which keeps at most one window from this handler open.
 */
using MediatR;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace VelreTix.Commands
{
    public class ShowAppUpdateCheckWindowCommand : IRequest<Unit>
    {
    }

    public class ShowAppUpdateCheckWindowCommandHandler : IRequestHandler<ShowAppUpdateCheckWindowCommand, Unit>
    {
        private readonly AppUpdateCheckWindowVM appUpdateCheckWindowVM;
        private static Window window;

        public ShowAppUpdateCheckWindowCommandHandler(AppUpdateCheckWindowVM appUpdateCheckWindowVM)
        {
            this.appUpdateCheckWindowVM = appUpdateCheckWindowVM;
        }

        public Task<Unit> Handle(ShowAppUpdateCheckWindowCommand request, CancellationToken cancellationToken)
        {
            if (window != null && window.IsLoaded)
            {
                window.Close();
            }

            window = new AppUpdateCheckWindow(appUpdateCheckWindowVM);
            window.Show();

            return Unit.Task;
        }
    }
}
