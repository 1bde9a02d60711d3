/*
 * Hosts the file name template editor as a dialog bound to the supplied view model; Apply sets
 * DialogResult to true, which closes a window opened with ShowDialog.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dalvator;

/// <summary>
/// Interaction logic for FileNameTemplateWindow.xaml
/// </summary>
public partial class FileNameTemplateWindow : Window {
    public FileNameTemplateWindow(FileNameTemplateWindowVM vm) {
        InitializeComponent();
        DataContext = vm;
    }

    void ApplyButton_Click(object sender, RoutedEventArgs e) {
        DialogResult = true;
    }
}
