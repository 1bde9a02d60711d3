/*
 * Code-behind for the selection hint view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Dalvator
{
    public partial class SelectionHintObject : UserControl
    {
        public SelectionHintObject()
        {
            InitializeComponent();
        }
    }
}
