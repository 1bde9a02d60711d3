/*
 * Shows one text message in a PanelWindow; SetMessage replaces the shown text, and the window
 * reports to its base that it is excluded from capture.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelreTix
{
    /// <summary>
    /// Логика взаимодействия для ScrollingCaptureMessageWindow.xaml
    /// </summary>
    public partial class ScrollingCaptureMessageWindow : PanelWindow
    {
        protected override bool ExcludeFromCapture => true;

        public ScrollingCaptureMessageWindow()
        {
            InitializeComponent();
        }

        public void SetMessage(string message)
        {
            // Message is the named text element created by InitializeComponent in the constructor,
            // so this replaces the whole text each call.
            Message.Text = message;
        }
    }
}
