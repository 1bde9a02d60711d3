/*
 * Code-behind for a PanelWindow subclass that loads its XAML-defined layout and overrides
 * ExcludeFromCapture.
 */
using Microsoft.Extensions.Logging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation;

using CameraCapture;
using Common.Configuration;
using Common;

namespace VelreTix
{
    /// <summary>
    /// Interaction logic for ScrollingCaptureActionWindow.xaml
    /// </summary>
    public partial class ScrollingCaptureActionWindow : PanelWindow
    {
        /// <summary>
        /// Always true, so no state can turn the exclusion off.
        /// </summary>
        protected override bool ExcludeFromCapture => true;

        public ScrollingCaptureActionWindow()
        {
            // Builds the controls declared in the paired XAML.
            InitializeComponent();
        }
    }
}
