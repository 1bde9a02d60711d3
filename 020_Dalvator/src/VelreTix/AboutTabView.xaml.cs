/*
 * Code-behind for the about tab. When the click handler runs, it opens the ToolTip attached to
 * AppId, anchored to that element, and a two-second dispatcher timer closes it again. Nothing
 * happens if AppId's tooltip is not a ToolTip object.
 */
using System;

using System.Windows.Controls;
using System.Windows;
namespace VelreTix
{
    public partial class AboutTabView : UserControl
    {
        private readonly System.Windows.Threading.DispatcherTimer toolTipTimer = new()
        {
            Interval = TimeSpan.FromSeconds(2),
        };

        public AboutTabView()
        {
            InitializeComponent();

            // Each tick fires once: stopping the timer first keeps it from firing again while the
            // tooltip stays closed.
            toolTipTimer.Tick += (s, e) =>
            {
                toolTipTimer.Stop();

                if (AppId.ToolTip is ToolTip toolTip)
                {
                    toolTip.IsOpen = false;
                }
            };
        }

        private void CopyToClipboardButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (AppId.ToolTip is ToolTip toolTip)
            {
                toolTip.PlacementTarget = AppId;

                if (!toolTip.IsOpen)
                {
                    toolTip.IsOpen = true;
                }

                // Stop followed by Start resets the countdown, so repeated clicks keep the tooltip
                // open until two seconds after the last click.
                toolTipTimer.Stop();
                toolTipTimer.Start();
            }


        }
    }
}
