/*
 * Opens the user's history page in the browser by building a URL from the main API base and this
 * app's id, then sending it as an OpenUrlInBrowserCommand.
 */
using MediatR;
using System;
using System.Threading;
using System.Threading.Tasks;
using Dalvator.Properties;

namespace Dalvator.Commands
{
    public class OpenHistoryCommand : IRequest<Unit>
    {
    }

    public class OpenHistoryCommandHandler : IRequestHandler<OpenHistoryCommand, Unit>
    {
        private readonly AppInfoProvider appInfoProvider;
        private readonly IMediator mediator;

        public OpenHistoryCommandHandler(AppInfoProvider appInfoProvider, IMediator mediator)
        {
            this.appInfoProvider = appInfoProvider;
            this.mediator = mediator;
        }

        public Task<Unit> Handle(OpenHistoryCommand request, CancellationToken cancellationToken)
        {
            // The relative part resolves against the base URI, so a base path without a trailing
            // slash loses its last segment, while one ending in a slash keeps it.
            var uri = new Uri(new Uri(ProductUrl.Resolve(ProductResources.BaseUrl_MainApi)), $"my?appId={appInfoProvider.AppId}");

            // The returned task is the mediator's, so the browser handler's logging covers launch
            // failures.
            return mediator.Send(new OpenUrlInBrowserCommand(uri));
        }
    }
}
