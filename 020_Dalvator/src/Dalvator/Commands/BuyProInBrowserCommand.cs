/*
 * MediatR request and handler that start a subscription purchase through LicenseManager, passing
 * along only an optional UTM tag and the cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;

using MediatR;


namespace Dalvator.Commands
{
    public class BuyProInBrowserCommand : IRequest<Unit>
    {
        public string UtmTag { get; }

        public BuyProInBrowserCommand(string utmTag = null)
        {
            UtmTag = utmTag;
        }
    }

    public class BuyProInBrowserCommandHandler : IRequestHandler<BuyProInBrowserCommand, Unit>
    {
        private readonly LicenseManager licenseManager;

        public BuyProInBrowserCommandHandler(LicenseManager licenseManager)
        {
            this.licenseManager = licenseManager;
        }

        public async Task<Unit> Handle(BuyProInBrowserCommand request, CancellationToken cancellationToken)
        {
            // The first two arguments are always null here; only the tag and the token come from
            // the request.
            await licenseManager.BuySubscription(null, null, request.UtmTag, cancellationToken);
            return Unit.Value;
        }
    }
}
