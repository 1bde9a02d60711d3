/*
 * Opens the customer support page in the browser, with the product id and app version added to the
 * query, by sending an OpenUrlInBrowserCommand.
 */
using MediatR;
using System.Threading;
using System.Threading.Tasks;
using Dalvator.Properties;

namespace Dalvator.Commands
{
    public class OpenSupportPageCommand : IRequest<Unit>
    {
    }

    public class OpenSupportPageCommandHandler : IRequestHandler<OpenSupportPageCommand, Unit>
    {
        private readonly IMediator mediator;
        private readonly AppInfoProvider appInfoProvider;

        public OpenSupportPageCommandHandler(IMediator mediator, AppInfoProvider appInfoProvider)
        {
            this.mediator = mediator;
            this.appInfoProvider = appInfoProvider;
        }

        public Task<Unit> Handle(OpenSupportPageCommand request, CancellationToken cancellationToken)
        {
            // The product id and version are inserted into the query string as they are, without
            // escaping.
            var url = $"{ProductUrl.Resolve(ProductResources.CustomerSupportUrl)}?product={ProductResources.ProductId}&version={appInfoProvider.Version}";

            return mediator.Send(new OpenUrlInBrowserCommand(url));
        }
    }
}
