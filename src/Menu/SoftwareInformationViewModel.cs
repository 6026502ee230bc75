/*
 * Backs an information popup that shows the application name and version from the project service
 * and the license text from the resource file. Its single OK command only raises a close request
 * with the Ok reason.
 */
using System;
using DDTool.Application.Project;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Properties;

namespace DDTool.UI.Menu;

internal class SoftwareInformationViewModel : PopupViewModelBase
{
	private readonly IProjectService projectService;

	public string SoftwareName => projectService.ApplicationName;

	public string Version => projectService.ApplicationVersionText;

	private DelegateCommand okCommand;

	public string LicenseText { get; } = Resources.License;

	public DelegateCommand OkCommand => okCommand ?? (okCommand = new DelegateCommand(delegate
	{
		OnOkClicked();
	}, () => true));

	internal SoftwareInformationViewModel(IProjectService projectService)
	{
		this.projectService = projectService;
	}

	private void OnOkClicked()
	{
		RaiseCloseRequest(CloseReasons.Ok);
	}
}
