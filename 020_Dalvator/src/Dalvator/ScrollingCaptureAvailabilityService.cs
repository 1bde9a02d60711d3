/*
 * Limits scrolling captures for users without a Pro license. Pro users are always allowed. Other
 * users are allowed while the stored success count is below 20. Only successful captures by
 * non-Pro users increment that count, and it is saved after each increment.
 */
namespace Dalvator
{
    [UIThread]
    public sealed class ScrollingCaptureAvailabilityService
    {
        public const int FreeScrollingCaptureLimit = 20;

        public int ScrollingCaptureSuccessCount => trialStateManager.State.ScrollingCaptureSuccessCount;

        private readonly ILicenseStatusProvider licenseStatusProvider;
        private readonly TrialStateManager trialStateManager;

        public ScrollingCaptureAvailabilityService(ILicenseStatusProvider licenseStatusProvider, TrialStateManager trialStateManager)
        {
            this.licenseStatusProvider = licenseStatusProvider;
            this.trialStateManager = trialStateManager;
        }

        public bool CanCreateScrollingCapture()
        {
            // Example: a count of 19 still allows a capture, while 20 refuses it.
            return licenseStatusProvider.IsPro || trialStateManager.State.ScrollingCaptureSuccessCount < FreeScrollingCaptureLimit;
        }

        public void OnScrollingCaptureSucceeded()
        {
            // Pro successes are not counted, so the trial count stays where it was if the license
            // later lapses.
            if (licenseStatusProvider.IsPro)
            {
                return;
            }

            ++trialStateManager.State.ScrollingCaptureSuccessCount;
            trialStateManager.SaveState();
        }
    }
}
