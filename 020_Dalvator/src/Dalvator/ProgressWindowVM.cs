/*
 * View-model for the progress window. The message, percentage, cancel-button text and
 * indeterminate flag are observable properties generated from the fields, and the Cancel command
 * signals the token source passed in by the code doing the work. A design factory builds one with
 * a new token source, a sample message and progress at 70.
 */
using System.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Dalvator.Properties;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Dalvator;

public partial class ProgressWindowVM : LocalizableObservableObject
{
    private readonly ILogger logger;
    private readonly CancellationTokenSource cts;

    [ObservableProperty] private string message;
    [ObservableProperty] private int progress;
    [ObservableProperty] private string cancelButtonText = Resources.ProgressWindow_CancelButtonText;
    [ObservableProperty] private bool isIndeterminate;


    public ProgressWindowVM(CancellationTokenSource cts, string message, ILogger<ProgressWindowVM> logger)
    {
        this.logger = logger;
        this.cts = cts;
        this.message = message;
    }

    [RelayCommand]
    private void Cancel()
    {
        logger.LogInformation("User clicked Cancel on progress window");
        // This only requests cancellation; stopping the work is up to whatever observes the token.
        cts.Cancel();
    }
}

public sealed class ProgressWindowVMDesignFactory : DesignFactory<ProgressWindowVM>
{
    public override ProgressWindowVM Create(IServiceProvider sp)
    {
        // ActivatorUtilities takes the token source and message from the arguments and resolves
        // the logger from the service provider.
        var vm = ActivatorUtilities.CreateInstance<ProgressWindowVM>(sp, new CancellationTokenSource(),
            Resources.Progress_LinkToFileAlreadyInClipboard);
        vm.Progress = 70;
        return vm;
    }
}
