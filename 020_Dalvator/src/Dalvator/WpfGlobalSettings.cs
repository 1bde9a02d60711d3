/*
 * Applies process-wide WPF settings: an 800 ms tooltip delay for every FrameworkElement, a preview
 * left-click handler on all ComboBoxes, and registration of CapturedMouseToolTipGuard.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dalvator;

public static class WpfGlobalSettings
{
    public static void Apply()
    {
        ToolTipService.InitialShowDelayProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(800));
        EventManager.RegisterClassHandler(typeof(ComboBox), UIElement.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(WpfHelpers.FixComboBoxOutClick));

        CapturedMouseToolTipGuard.Register();
    }
}
