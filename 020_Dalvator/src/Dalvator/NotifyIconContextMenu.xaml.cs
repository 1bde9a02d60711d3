using System.Windows.Controls;

namespace Dalvator
{
    /// <summary>
    /// Interaction logic for NotifyIconContextMenu.xaml
    /// </summary>
    public partial class NotifyIconContextMenu : ContextMenu
    {
        /// <summary>
        /// Menu items and their bindings are declared in the XAML; this class only loads it.
        /// </summary>
        public NotifyIconContextMenu()
        {
            InitializeComponent();
        }
    }
}
