using System.Windows;

namespace Dalvator
{
    public partial class VideoRecordingDrawingWindow : ElasticPanelWindow
    {
        /// <inheritdoc/>
        protected override bool ExcludeFromCapture => true;

        public VideoRecordingDrawingWindow()
        {
            InitializeComponent();
        }

        /// <inheritdoc/>
        protected override Size MeasureMinContentSize()
        {
            // The minimum size is the size with the tools panel collapsed, whatever state it shows
            // now.
            return MeasureContentSize(false);
        }

        /// <inheritdoc/>
        protected override Size MeasureMaxContentSize()
        {
            // The maximum size is the size with the tools panel expanded.
            return MeasureContentSize(true);
        }

        /// <summary>
        /// Measures the content requested size when the inner <see cref="ToolsHost"/> is expanded or collapsed.
        /// </summary>
        /// <param name="expanded">
        /// A value indicating whether the <see cref="ToolsHost"/> should be expanded for the content size measurement.
        /// </param>
        /// <returns>
        /// The content requested <see cref="Size"/> that the window would require with the provided expanded state
        /// for the inner <see cref="ToolsHost"/>.
        /// </returns>
        private Size MeasureContentSize(bool expanded)
        {
            // Backup the current expanded state in order to restore it once the measurement is performed
            var wasExpanded = ToolsHost.IsExpanded;

            // Set the requested expanded state in order to measure
            ToolsHost.SetCurrentValue(CollapsibleDecorator.IsExpandedProperty, expanded);

            var contentRequestedSize = MeasureContentSize();

            // Restore the expanded state that the UI is currently using
            ToolsHost.SetCurrentValue(CollapsibleDecorator.IsExpandedProperty, wasExpanded);

            return contentRequestedSize;
        }
    }
}
