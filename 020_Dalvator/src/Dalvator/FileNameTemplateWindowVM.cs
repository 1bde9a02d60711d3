/*
 * Keeps an editable template string and its parsed FileNameTemplate in sync, exposing a validity
 * flag, a formatted preview and a localized error message. Writing TemplateText parses a new
 * template, and a parsed template writes its text back and formats a preview. A parse failure
 * clears Template and sets the error text.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace Dalvator;

public partial class FileNameTemplateWindowVM : LocalizableObservableObject {
    /// <summary>
    /// Captured once per view model so every preview uses the same timestamp while the user edits.
    /// </summary>
    readonly DateTime Now = DateTime.Now;

    [ObservableProperty] bool isScreenshotTemplate;

    [ObservableProperty] FileNameTemplate? template;
    [ObservableProperty] string? templateText;
    [ObservableProperty] string? preview;
    [ObservableProperty] bool isTemplateValid;

    [ObservableProperty] string? errorMessage;

    partial void OnTemplateChanged(FileNameTemplate? value) {
        // A null template only clears the flag; TemplateText and Preview keep their last values.
        IsTemplateValid = value != null;
        if (IsTemplateValid) {
            TemplateText = value!.Text;
            Preview = value.Format(new FileNameTemplateArgs(Now, Dalvator.Properties.Resources.Settings_FileNameTemplate_Param_WindowTitle_PreviewValue));
        }
    }

    partial void OnTemplateTextChanged(string? value) {
        // When OnTemplateChanged writes the text back, it already matches, so this skips reparsing
        // and replacing the template instance.
        if (Template?.Text != value) {
            try {
                Template = new(value);
                ErrorMessage = null;
            } catch (FileNameTemplateEmptyException) {
                // Clearing Template drives IsTemplateValid to false through OnTemplateChanged.
                Template = null;
                ErrorMessage = Dalvator.Properties.Resources.Settings_FileNameTemplate_Error_Empty;
            } catch (FileNameTemplateInvalidCharacterException ex) {
                Template = null;
                // The message is filled with the offending character carried by the exception.
                ErrorMessage = string.Format(Dalvator.Properties.Resources.Settings_FileNameTemplate_Error_InvalidCharacter, ex.InvalidCharacter);
            } catch {
                // Any other parse failure falls back to the general message.
                Template = null;
                ErrorMessage = Dalvator.Properties.Resources.Settings_FileNameTemplate_Error_General;
            }
        }
    }
}

/// <summary>
/// Gives the designer a view model that shows a parsed default screenshot template and a sample
/// invalid-character error at the same time.
/// </summary>
public sealed class FileNameTemplateWindowVMDesignFactory : DesignFactory<FileNameTemplateWindowVM> {
    public override FileNameTemplateWindowVM Create(IServiceProvider sp) {
        // Constructor dependencies are resolved from the given provider.
        var vm = ActivatorUtilities.CreateInstance<FileNameTemplateWindowVM>(sp);
        // Setting the text runs the parse, so Template and Preview are filled as well.
        vm.TemplateText = Dalvator.Properties.Resources.Settings_Screenshot_FileNameTemplateDefaultValue;
        vm.IsScreenshotTemplate = true;
        vm.ErrorMessage = string.Format(Dalvator.Properties.Resources.Settings_FileNameTemplate_Error_InvalidCharacter, ':');

        return vm;
    }
}
