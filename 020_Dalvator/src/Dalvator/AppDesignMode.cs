/*
 * Decides once, in the static constructor, whether code runs inside a designer: first from
 * LicenseManager's design-time usage mode, otherwise from the default value of WPF's
 * IsInDesignMode property as registered for DependencyObject.
 */
using System.ComponentModel;
using System.Windows;

namespace Dalvator;

internal static class AppDesignMode
{
    public static readonly bool Enabled;

    static AppDesignMode()
    {
        if (System.ComponentModel.LicenseManager.UsageMode == LicenseUsageMode.Designtime)
        {
            Enabled = true;
            return;
        }

        #pragma warning disable IL2026, IL3050
        PropertyMetadata? metadata = DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject));

        // Missing metadata or any default other than true gives false.
        Enabled = metadata?.DefaultValue is true;
        #pragma warning restore IL2026, IL3050
    }
}
