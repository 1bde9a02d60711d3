/*
 * Builds a design-time view model for the file name template window with the default screenshot
 * template as its text. Its error message is the invalid-character text formatted with ':' as the
 * offending character.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using VelreTix.Properties;

namespace VelreTix;

public sealed class FileNameTemplateWindowVMDesignFactory : DesignFactory<FileNameTemplateWindowVM>
{
	public override FileNameTemplateWindowVM Create(IServiceProvider sp)
	{
		FileNameTemplateWindowVM viewModel = ActivatorUtilities.CreateInstance<FileNameTemplateWindowVM>(sp, []);
		viewModel.TemplateText = Resources.Settings_Screenshot_FileNameTemplateDefaultValue;
		viewModel.IsScreenshotTemplate = true;
		viewModel.ErrorMessage = string.Format(Resources.Settings_FileNameTemplate_Error_InvalidCharacter, ':');
		return viewModel;
	}
}
