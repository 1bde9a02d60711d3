/*
 * Context menu for the tray icon, with only its generated initialization.
 */
using System.Windows.Controls;

namespace VelreTix
{
    public partial class NotifyIconContextMenu : ContextMenu
    {
        public NotifyIconContextMenu()
        {
            InitializeComponent();
        }
    }
}
