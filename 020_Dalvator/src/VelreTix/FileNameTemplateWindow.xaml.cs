using System.Windows;

namespace VelreTix;

/// <summary>
/// A window that allows users to create and edit file name templates with live preview functionality.
/// </summary>
/// <remarks>
/// This window provides a user interface for creating file name templates that can be used to generate
/// consistent file names for screenshots and recordings. It includes real-time preview functionality
/// to show how the template will format actual file names.
/// </remarks>
public partial class FileNameTemplateWindow : Window
{
    /// <summary>
    /// Initializes a new instance of the <see cref="FileNameTemplateWindow"/> class.
    /// </summary>
    /// <param name="vm">The view model that manages the file name template editing logic.</param>
    public FileNameTemplateWindow(FileNameTemplateWindowVM vm)
    {
        InitializeComponent();

        DataContext = vm;
    }

    /// <summary>
    /// Handles the Apply button click event, closing the dialog and setting the result to true.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">The event arguments.</param>
    /// <remarks>
    /// This event handler is called when the user clicks the Apply button. It closes the dialog
    /// and sets the DialogResult to true, indicating that the user has confirmed their template selection.
    /// </remarks>
    private void ApplyButton_Click(object sender, RoutedEventArgs e)
    {
        // Setting DialogResult closes a window shown with ShowDialog; the button is enabled only
        // while IsTemplateValid is true.
        DialogResult = true;
    }
}
