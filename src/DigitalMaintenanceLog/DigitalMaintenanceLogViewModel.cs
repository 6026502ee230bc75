using DDTool.Application.DigitalMaintenanceLog;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.DigitalMaintenanceLog.ModalPopup;

namespace DDTool.UI.DigitalMaintenanceLog;

using DigitalMaintenanceLog = DDTool.Application.DigitalMaintenanceLog.DigitalMaintenanceLog;

/// <summary>
/// The digital maintenance log page: the target machines and the log of the selected one, which
/// the progress chart shows.
/// </summary>
internal class DigitalMaintenanceLogViewModel : PropertyChangeNotifier
{
    private readonly IDigitalMaintenanceLogService digitalMaintenanceLogService;
    private readonly IModalPopupService modalPopupService;

    private Application.Machine.Machine? selectedTarget;
    private DigitalMaintenanceLog? digitalMaintenanceLog;
    private bool showExpectationLine;
    // Starts with a count, so that switching the forecast line redraws the chart at once.
    private string recentDataCountText = Properties.Resources.All;
    private DelegateCommand<int>? deleteDataCommand;

    public DigitalMaintenanceLogViewModel(SharedInstanceContainer serviceContainer, Guid machineId)
    {
        digitalMaintenanceLogService = serviceContainer.GetItem<IDigitalMaintenanceLogService>();
        modalPopupService = serviceContainer.GetItem<IModalPopupService>();
        Targets = digitalMaintenanceLogService.GetTargets();
        SelectedTarget = Targets.FirstOrDefault(m => m.Id == machineId);
    }

    public List<Application.Machine.Machine> Targets { get; }

    /// <summary>
    /// Choosing a machine shows its log.
    /// </summary>
    public Application.Machine.Machine? SelectedTarget
    {
        get => selectedTarget;
        set
        {
            if (SetProperty(ref selectedTarget, value)) { ReloadLog(); }
        }
    }

    /// <summary>
    /// A new object after every change, since the chart redraws only when it gets another object.
    /// </summary>
    public DigitalMaintenanceLog? DigitalMaintenanceLog
    {
        get => digitalMaintenanceLog;
        private set => SetProperty(ref digitalMaintenanceLog, value);
    }

    public bool ShowExpectationLine
    {
        get => showExpectationLine;
        set => SetProperty(ref showExpectationLine, value);
    }

    /// <summary>
    /// The number of recent captures the forecast uses; "All" uses every capture.
    /// </summary>
    public List<string> RecentDataCountItems { get; } = [Properties.Resources.All, "3", "5", "10"];

    public string RecentDataCountText
    {
        get => recentDataCountText;
        set => SetProperty(ref recentDataCountText, value);
    }

    /// <summary>
    /// The parameter is the index of the capture. Asks for confirmation and deletes it on OK.
    /// </summary>
    public DelegateCommand<int> DeleteDataCommand
    {
        get
        {
            deleteDataCommand ??= new(index => OnDeleteDataClicked(index), index => true);
            return deleteDataCommand;
        }
    }

    private void OnDeleteDataClicked(int index)
    {
        if (SelectedTarget is not Application.Machine.Machine machine) { return; }
        var popup = new DataDeleteConfirmationViewModel();
        popup.CloseRequested += (s, e) =>
        {
            if (e?.CloseReason != CloseReasons.Ok) { return; }
            digitalMaintenanceLogService.DeleteData(machine.Id, index);
            ReloadLog();
        };
        modalPopupService.ShowModalPopup(this, popup);
    }

    private void ReloadLog()
    {
        DigitalMaintenanceLog = SelectedTarget is null ? null : digitalMaintenanceLogService.GetDigitalMaintenanceLog(SelectedTarget.Id);
    }
}
