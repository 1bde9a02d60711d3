using System;
using System.Diagnostics.CodeAnalysis;

using CommunityToolkit.Mvvm.ComponentModel;

using VelreTix.Properties;

namespace VelreTix;

/// <summary>
/// ViewModel for the File Name Template Window with live preview functionality.
/// </summary>
/// <remarks>
/// This ViewModel handles the creation and editing of file name templates, providing real-time preview
/// of how the template will format actual file names with sample data.
/// </remarks>
[ExcludeFromCodeCoverage(Justification = "ViewModel class providing user interface functionality which is not testable in a unit test environment")]
public partial class FileNameTemplateWindowVM : ObservableObject
{
    /// <summary>
    /// Read once per window, so every preview of the same dialog uses one timestamp and the text
    /// stays steady while typing.
    /// </summary>
    private readonly DateTime Now = DateTime.Now;

    /// <summary>
    /// Gets or sets a value indicating whether this template is for screenshots.
    /// </summary>
    /// <value>True if this template is for screenshots; false if it's for recordings.</value>
    [ObservableProperty]
    private bool isScreenshotTemplate;

    /// <summary>
    /// Gets or sets the parsed file name template object.
    /// </summary>
    /// <value>The <see cref="FileNameTemplate"/> representation of the current template text, or null if invalid.</value>
    [ObservableProperty]
    private FileNameTemplate? template;

    /// <summary>
    /// Gets or sets the template text entered by the user.
    /// </summary>
    /// <value>The raw template text as entered by the user.</value>
    [ObservableProperty]
    private string? templateText;

    /// <summary>
    /// Gets or sets the preview text showing how the template will format sample values.
    /// </summary>
    /// <value>The formatted preview text using sample date and time values, or null if the template is invalid.</value>
    [ObservableProperty]
    private string? preview;

    /// <summary>
    /// Gets or sets a value indicating whether the current template is valid.
    /// </summary>
    /// <value>True if the template can be successfully parsed and formatted; otherwise, false.</value>
    [ObservableProperty]
    private bool isTemplateValid;

    /// <summary>
    /// Gets or sets the error message to display when the template is invalid.
    /// </summary>
    /// <value>The error message describing why the template is invalid, or null if the template is valid.</value>
    [ObservableProperty]
    private string? errorMessage;

    /// <summary>
    /// Handles changes to the template property and updates related computed properties.
    /// </summary>
    /// <param name="value">The new template value.</param>
    partial void OnTemplateChanged(FileNameTemplate? value)
    {
        // Update validity flag and ignore other value changes to avoid overriding user's error message
        IsTemplateValid = value != null;

        // When the template is null, Preview and ErrorMessage are left unchanged;
        // OnTemplateTextChanged has just set the error text.
        if (IsTemplateValid)
        {
            // Update template text to ensure the correct text is reflected even if the entire template changed
            TemplateText = value!.Text;

            // Show preview
            Preview = value!.Format(new FileNameTemplateArgs(Now, Resources.Settings_FileNameTemplate_Param_WindowTitle_PreviewValue));
        }
    }

    /// <summary>
    /// Handles changes to the template text property and attempts to parse the new template.
    /// </summary>
    /// <param name="value">The new template text value.</param>
    /// <remarks>
    /// This method attempts to create a new <see cref="FileNameTemplate"/> from the provided text
    /// and handles various error conditions by setting appropriate error messages.
    /// </remarks>
    partial void OnTemplateTextChanged(string? value)
    {
        // Skips parsing when the text already matches the template, which stops the loop between
        // TemplateText and Template setting each other.
        if (Template?.Text != value)
        {
            try
            {
                // Null text is passed on as it stands; any exception from the constructor other
                // than the two handled types ends in the general error message.
                Template = new FileNameTemplate(value!);
                ErrorMessage = null;
            }
            catch (FileNameTemplateEmptyException)
            {
                Template = null;
                ErrorMessage = Resources.Settings_FileNameTemplate_Error_Empty;
            }
            catch (FileNameTemplateInvalidCharacterException ex)
            {
                Template = null;
                ErrorMessage = string.Format(Resources.Settings_FileNameTemplate_Error_InvalidCharacter, ex.InvalidCharacter);
            }
            catch
            {
                Template = null;
                ErrorMessage = Resources.Settings_FileNameTemplate_Error_General;
            }
        }
    }
}

/// <summary>
/// Design-time ViewModel for the File Name Template Window with sample data.
/// </summary>
/// <remarks>
/// This design-time ViewModel is used in the Visual Studio designer and provides sample data
/// for development and testing purposes.
/// </remarks>
[ExcludeFromCodeCoverage(Justification = "Design-time ViewModel used only for development and testing purposes")]
public class FileNameTemplateWindowDesignVM : FileNameTemplateWindowVM
{
    /// <summary>
    /// Initializes a new instance of the <see cref="FileNameTemplateWindowDesignVM"/> class with sample data.
    /// </summary>
    /// <remarks>
    /// This constructor sets up the design-time VM with the default screenshot template and an error state example.
    /// </remarks>
    public FileNameTemplateWindowDesignVM()
    {
        TemplateText = Resources.Settings_Screenshot_FileNameTemplateDefaultValue;
        IsScreenshotTemplate = true;
        // Only design-time sample data for the error display; ':' fills the invalid-character
        // placeholder.
        ErrorMessage = string.Format(Resources.Settings_FileNameTemplate_Error_InvalidCharacter, ':');
    }
}
