/*
 * Markup extension that supplies a design-time view model. Outside the designer it yields
 * Binding.DoNothing. Inside the designer it looks for a sibling factory type, or else builds the
 * view model through a shared DI container.
 */
using Microsoft.Extensions.DependencyInjection;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace VelreTix;

[MarkupExtensionReturnType(typeof(object))]
[DebuggerStepThrough]
[DebuggerNonUserCode]
public sealed class DesignViewModelExtension : MarkupExtension
{
    public Type ViewModelType { get; }

    public DesignViewModelExtension(Type viewModelType)
    {
        ViewModelType = viewModelType;
    }

    public override object? ProvideValue(IServiceProvider _)
    {
        if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
        {
            return Binding.DoNothing;
        }

        if (ViewModelType == null)
        {
            return null;
        }

        // The factory is found by name. For VelreTix.OvalObjectVM, it searches the same assembly
        // for VelreTix.OvalObjectVMDesignFactory.
        Type viewFactoryType = ViewModelType.Assembly.GetType(ViewModelType.FullName + "DesignFactory", false);
        if (viewFactoryType != null && typeof(IDesignFactory).IsAssignableFrom(viewFactoryType))
        {
            IDesignFactory designFactory = (IDesignFactory)ActivatorUtilities.CreateInstance(serviceProvider.Value, viewFactoryType);
            return designFactory.Create(serviceProvider.Value);
        }

        // When no factory is found, the constructor arguments are resolved from the container.
        object viewModel = ActivatorUtilities.CreateInstance(serviceProvider.Value, ViewModelType);
        return viewModel;
    }

    /// <summary>
    /// Built once on first use from Startup.ConfigureServices, then shared by every instance of the
    /// extension.
    /// </summary>
    private static readonly Lazy<IServiceProvider> serviceProvider = new Lazy<IServiceProvider>
    (() =>
    {
        var serviceCollection = new ServiceCollection();
        var startup = new Startup();
        startup.ConfigureServices(serviceCollection);
        return serviceCollection.BuildServiceProvider();
    });
}
