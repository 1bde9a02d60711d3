/*
 * XAML markup extension that supplies a design-time view model. Outside design mode it returns
 * Binding.DoNothing. In design mode it builds a service provider from Startup.ConfigureServices
 * and then either uses a companion factory type found by name in the view model's assembly or
 * constructs ViewModelType directly with ActivatorUtilities.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Microsoft.Extensions.DependencyInjection;

namespace Dalvator;

[MarkupExtensionReturnType(typeof(object))]
[DebuggerNonUserCode, DebuggerStepThrough]
public sealed class DesignViewModelExtension : MarkupExtension
{
    /// <summary>
    /// Lazy, so Startup's services are configured only on the first design-mode request, and that
    /// one provider is shared by every instance.
    /// </summary>
    private static readonly Lazy<IServiceProvider> serviceProvider = new(initDesignServiceProvider);

    public Type ViewModelType { get; }

    public DesignViewModelExtension(Type viewModelType)
    {
        ViewModelType = viewModelType;
    }

    public override object ProvideValue(IServiceProvider _)
    {
        if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
        {
            return Binding.DoNothing;
        }

        if (ViewModelType == null)
        {
            return null!;
        }

        IServiceProvider sp = serviceProvider.Value;
        // Example: for ViewModelType Foo.BarVM the lookup is "Foo.BarVMDesignFactory"; if no such
        // type exists, null comes back instead of an exception, and the view model itself is
        // constructed.
        Type? factoryType = ViewModelType.Assembly.GetType(ViewModelType.FullName + "DesignFactory", throwOnError: false);

        return factoryType != null && typeof(IDesignFactory).IsAssignableFrom(factoryType)
            ? ((IDesignFactory)ActivatorUtilities.CreateInstance(sp, factoryType)).Create(sp)!
            : ActivatorUtilities.CreateInstance(sp, ViewModelType);
    }

    private static IServiceProvider initDesignServiceProvider()
    {
        ServiceCollection services = new();
        new Startup().ConfigureServices(services);
        return services.BuildServiceProvider();
    }
}
