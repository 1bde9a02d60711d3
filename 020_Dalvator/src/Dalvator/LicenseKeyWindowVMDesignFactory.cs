/*
 * Builds a design-time view model for the license key window through dependency injection and
 * fills in a placeholder key, the awaiting-input state and the generic unknown-error message, so
 * the key text, state and error area all have preview values.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Dalvator.Properties;

namespace Dalvator;

public sealed class LicenseKeyWindowVMDesignFactory : DesignFactory<LicenseKeyWindowVM>
{
    public override LicenseKeyWindowVM Create(IServiceProvider sp)
    {
        LicenseKeyWindowVM viewModel = ActivatorUtilities.CreateInstance<LicenseKeyWindowVM>(sp, []);
        viewModel.LicenseKey = "------BEGIN SKRINSHOTER LICENSE KEY------\r\nLICENSE_KEY_PLACEHOLDER\r\n------END SKRINSHOTER LICENSE KEY------\r\n";
        viewModel.State = LicenseKeyWindowState.AwaitingInput;
        viewModel.ErrorMessage = Resources.Notify_UnknownError;
        return viewModel;
    }
}
