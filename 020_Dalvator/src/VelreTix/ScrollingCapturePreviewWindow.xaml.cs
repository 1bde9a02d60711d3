/*
 * A PanelWindow subclass that loads its XAML-defined layout when constructed and overrides
 * ExcludeFromCapture to return true.
 */
using System.Windows;
using CommonWpf.Animation;
using MethodDecorator.Fody.Interfaces;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using VelreTix.Capabilities;
using SkrinshoterCommon.Features.ScrollingCapture;
using SkrinshoterCommon.Settings;
using SkrinshoterCommon.Utils;

namespace VelreTix
{
    public partial class ScrollingCapturePreviewWindow : PanelWindow
    {
        protected override bool ExcludeFromCapture => true;

        public ScrollingCapturePreviewWindow()
        {
            // Loads this partial class's XAML markup; named controls stay null until it has run.
            InitializeComponent();
        }
    }
}
