/*
 * Code-behind for the About tab: clicking the copy button opens the tooltip attached to AppId, and
 * a two-second timer closes it again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Dalvator;

public partial class AboutTabView : UserControl
{
    private readonly DispatcherTimer toolTipTimer = new DispatcherTimer
    {
        Interval = TimeSpan.FromSeconds(2.0)
    };

    public AboutTabView()
    {
        InitializeComponent();
        toolTipTimer.Tick += delegate
        {
            // Stopping here makes each start fire only once.
            toolTipTimer.Stop();
            if (AppId.ToolTip is ToolTip toolTip)
            {
                toolTip.IsOpen = false;
            }
        };
    }

    private void CopyToClipboardButton_Click(object sender, RoutedEventArgs e)
    {
        if (AppId.ToolTip is ToolTip toolTip)
        {
            toolTip.PlacementTarget = AppId;
            if (!toolTip.IsOpen)
            {
                toolTip.IsOpen = true;
            }

            // Stop then Start restarts the two-second countdown from this click.
            toolTipTimer.Stop();
            toolTipTimer.Start();
        }
    }
}
