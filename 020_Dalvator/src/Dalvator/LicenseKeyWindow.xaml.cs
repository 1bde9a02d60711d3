using System.Windows;

namespace Dalvator;

public partial class LicenseKeyWindow : Window
{
    public LicenseKeyWindow(LicenseKeyWindowVM vm)
    {
        InitializeComponent();
        DataContext = vm;
    }
}
