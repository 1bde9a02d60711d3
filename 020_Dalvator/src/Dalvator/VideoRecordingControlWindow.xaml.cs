namespace Dalvator
{
    /// <summary>
    /// Логика взаимодействия для VideoRecordingControlWindow.xaml
    /// </summary>
    public partial class VideoRecordingControlWindow : ElasticPanelWindow
    {
        /// <summary>
        /// The panel stays out of the recording; the base windows hide it from the taskbar and
        /// Alt+Tab, refuse closes other than ForceClose and drag it with the left button.
        /// </summary>
        protected override bool ExcludeFromCapture => true;

        public VideoRecordingControlWindow()
        {
            InitializeComponent();
        }
    }
}
