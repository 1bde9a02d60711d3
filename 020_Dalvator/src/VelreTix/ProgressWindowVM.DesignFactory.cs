/*
 * Design-time factory that creates a ProgressWindowVM through DI, with a fresh cancellation source
 * and a resource message, shown at progress 70.
 */
using Microsoft.Extensions.DependencyInjection;
using VelreTix.Log;
using System.Threading;
using System.Windows;

namespace VelreTix;

public sealed class ProgressWindowVMDesignFactory : DesignFactory<ProgressWindowVM>
{
    public override ProgressWindowVM Create(IServiceProvider sp)
    {
       var vm = ActivatorUtilities.CreateInstance<ProgressWindowVM>(sp, new CancellationTokenSource(), Properties.Resources.Progress_LinkToFileAlreadyInClipboard);
       vm.Progress = 70;
       return vm;
    }
}
