/*
 * Drives the popup for adding a machine together with a monitoring device. The user edits
 * MachineName and SelectedModel, and OK is enabled while the device service accepts the name; a
 * clash with an existing name is flagged through ShowMachineNameAlert. OnOkClicked builds the
 * device from the selected model's enum type and adds it through the service. It then looks the
 * new entry up again by device Id to adjust its abnormal conditions and asks to close, whereas
 * Cancel only closes.
 */
using DDTool.Application.Machine;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Application.MonitoringDevices;
using DDTool.Application.Project;
using DDTool.Domain;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6CM;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Domain.MonitoringDevice.K7GE;
using DDTool.Domain.MonitoringDevice.K7TM;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;
using static DDTool.Domain.MonitoringDevice.K6CM.K6cm;
using static DDTool.Domain.MonitoringDevice.K6PM.K6pm;
using static DDTool.Domain.MonitoringDevice.K7DD.K7dd;
using static DDTool.Domain.MonitoringDevice.K7GE.K7ge;
using static DDTool.Domain.MonitoringDevice.K7TM.K7tm;

namespace DDTool.UI.Home.ModalPopup;

internal class MachineDeviceAddViewModel : PopupViewModelBase
{
    internal MachineDeviceAddViewModel(SharedInstanceContainer serviceContainer)
    {
        projectService = serviceContainer.GetItem<IProjectService>();
        machineAndDeviceService = serviceContainer.GetItem<IMachineAndMonitoringDevicesService>();
        machineService = serviceContainer.GetItem<IMachineService>();
    }

    public string MachineName
    {
        get => machineName;

        set
        {
            // ShowMachineNameAlert is computed from MachineName, so it is raised after each name
            // change.
            SetProperty(ref machineName, value);
            RaisePropertyChanged(nameof(ShowMachineNameAlert));
        }
    }

    public Enum SelectedModel
    {
        get => selectedModel;
        set
        {
            selectedModel = value;
            RaisePropertyChanged(nameof(SelectedModel));
        }
    }

    public Dictionary<Enum, string> ListModels
    {
        get => listModels;
        set
        {
            listModels = value;
            RaisePropertyChanged(nameof(ListModels));
        }
    }

    /// <summary>
    /// Treats Project as non-null; true when the project already holds a machine with this name.
    /// </summary>
    public bool ShowMachineNameAlert => projectService.Project!.MachineAndMonitoringDevices.ExistsSameNameMachine(MachineName);

    /// <summary>
    /// The first value of the shared models dictionary, or an empty string when the dictionary has
    /// none.
    /// </summary>
    public string MonitoringDeviceModel =>
        MonitoringDeviceService.MonitoringDevicesDictionary.Values.ToList().FirstOrDefault() ?? string.Empty;

    public DelegateCommand CancelCommand
    {
        get
        {
            if (cancelCommand is null)
            {
                cancelCommand = new(
                    () => OnCancelClicked(),
                    () => true
                    );
            }
            return cancelCommand;
        }
    }

    public DelegateCommand OkCommand
    {
        get
        {
            if (okCommand is null)
            {
                okCommand = new(
                    () => OnOkClicked(),
                    () => machineAndDeviceService.CanAddItem(MachineName)
                    );
            }
            return okCommand;
        }
    }

    private string machineName = Application.Machine.Machine.DefaultName;
    /// <summary>
    /// The selection starts on K6cm01, and listModels refers to the same static dictionary object
    /// as MonitoringDeviceService.
    /// </summary>
    private Enum selectedModel = K6cmModels.K6cm01;
    private Dictionary<Enum, string> listModels = MonitoringDeviceService.MonitoringDevicesDictionary;

    private DelegateCommand? cancelCommand;
    private DelegateCommand? okCommand;

    private readonly IProjectService projectService;
    private readonly IMachineAndMonitoringDevicesService machineAndDeviceService;
    private readonly IMachineService machineService;

    private void OnCancelClicked() => RaiseCloseRequest();

    private void OnOkClicked()
    {
        // The enum's type picks the device: K6cm keeps the exact selected model, K6pm, K7tm and
        // K7ge always use Model01, and any other enum type falls through to a K7dd with Model01.
        // For example, a K7geModels value yields new K7ge(K7geModels.Model01).
        IMonitoringDevice monitoringDevice = selectedModel switch
        {
            K6pmModels => new K6pm(K6pmModels.Model01),
            K7tmModels => new K7tm(K7tmModels.Model01),
            K7geModels => new K7ge(K7geModels.Model01),
            K6cmModels => new K6cm((K6cmModels)selectedModel),
            _ => new K7dd(K7ddModels.Model01)
        };

        machineAndDeviceService.AddNewItem(MachineName, monitoringDevice);
        // The added entry is looked up by the new device's Id, and the null-forgiving use below
        // treats it as found.
        var machineAndDevice = projectService.Project!.MachineAndMonitoringDevices.Items
            .FirstOrDefault(item => item.MonitoringDevice.Id == monitoringDevice.Id);
        // For every device other than K7dd, each abnormal condition of the new machine has its
        // ModelsType reset to None.
        if (monitoringDevice is not K7dd)
        {
            foreach (var item in machineAndDevice!.Machine.AbnormalConditions.Items)
            {
                item.ModelsType = Domain.MonitoringDevice.Models.None;
            }
        }
        // Closing happens only after the add and the condition reset, so the home screen's refresh
        // on close sees the new machine.
        RaiseCloseRequest();
    }
}
