/*
 * Window for the low disk space panel; it opts out of capture and loads its XAML.
 */
namespace Dalvator
{
    public partial class VideoRecordingLowDiskSpaceWindow : PanelWindow
    {
        /// <inheritdoc/>
        protected override bool ExcludeFromCapture => true;

        public VideoRecordingLowDiskSpaceWindow()
        {
            InitializeComponent();
        }
    }
}
