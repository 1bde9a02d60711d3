/*
 * Code-behind for the video tab; it only loads the XAML.
 */
using System.Windows.Controls;
using System.Windows;
namespace VelreTix
{
    public partial class VideoTabView : UserControl
    {
        public VideoTabView()
        {
            InitializeComponent();
        }
    }
}
