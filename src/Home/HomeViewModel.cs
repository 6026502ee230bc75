/*
 * Backs the home screen: it pulls its services from the shared container and owns the
 * machine-and-device list view model. It turns that list's events either into modal popups or into
 * view-request events raised to the host. Each popup's CloseRequested is wired to a refresh that
 * re-raises every property on both this view model and the list, so computed values such as the
 * add-enabled flag and the maintenance-log buttons are read again after a change. Registration
 * events from the condition-data service also refresh the maintenance-log buttons. Separators
 * appear between those buttons only when the view has set CreateSeparator.
 */
using System.Collections.ObjectModel;

using DDTool.Application.DigitalMaintenanceLog;
using DDTool.Application.Logging;
using DDTool.Application.Machine;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Application.MachineConditionData;
using DDTool.Application.MonitoringDevices;
using DDTool.Application.Project;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Home.List;
using DDTool.UI.Home.List.ModalPopup;
using DDTool.UI.Home.ModalPopup;

namespace DDTool.UI.Home;

internal class HomeViewModel : PropertyChangeNotifier
{
    /// <summary>
    /// Services are fetched before the event hookup, and the list view model is created before its
    /// events are subscribed, because RegisterMachineAndDeviceListViewModelEventHandler
    /// dereferences MachineAndDeviceListViewModel.
    /// </summary>
    internal HomeViewModel(SharedInstanceContainer serviceContainer)
    {
        this.serviceContainer = serviceContainer;
        modalPopupService = serviceContainer.GetItem<IModalPopupService>();
        projectService = serviceContainer.GetItem<IProjectService>();
        machineDeviceService = serviceContainer.GetItem<IMachineAndMonitoringDevicesService>();
        machineConditionDataService = serviceContainer.GetItem<IMachineConditionDataService>();
        loggingService = serviceContainer.GetItem<ILoggingService>();
        digitalMaintenanceLogService = serviceContainer.GetItem<IDigitalMaintenanceLogService>();

        RegistaerServiceEventHandler();

        MachineAndDeviceListViewModel = new MachineAndMonitoringDeviceListViewModel(serviceContainer);
        RegisterMachineAndDeviceListViewModelEventHandler();
    }

    /// <summary>
    /// OnLoggingButtonClicked passes a bool as the sender, telling whether the first logging target
    /// uses a K6pm device.
    /// </summary>
    internal event EventHandler? LoggingViewRequest;
    /// <summary>
    /// The sender is the machine Guid taken from the clicked maintenance-log button.
    /// </summary>
    internal event EventHandler? DigitalMaintenanceLogViewRequest;

    /// <summary>
    /// Both settings requests forward the machine Guid received from the list as the sender.
    /// </summary>
    internal event EventHandler? BasicSettingsViewRequest;
    internal event EventHandler? AlarmSettingsViewRequest;
    /// <summary>
    /// The sender is a Tuple&lt;Guid, Guid&gt; from the list, and the string argument is passed
    /// through unchanged.
    /// </summary>
    internal event EventHandler<string>? AnalysisViewRequest;

    /// <summary>
    ///     桁間にセパレータを挿入するためにファクトリメソッドを設定する
    /// </summary>
    internal Func<object?>? CreateSeparator { get; set; }

    /// <summary>
    /// Each read queries IsMaxDevice again and stores the result in
    /// isAddMachineAndMonitoringEnable; the view sees a new value only when a change notification
    /// prompts a re-read, such as after a popup closes.
    /// </summary>
    public bool IsAddMachineAndMonitoringEnable
        => isAddMachineAndMonitoringEnable = !machineDeviceService.IsMaxDevice();

    /// <summary>
    /// Created on first access and cached; the add button is enabled only while CanOperate is true,
    /// and executing it opens MachineDeviceAddViewModel.
    /// </summary>
    public DelegateCommand AddNewClickedCommand
    {
        get
        {
            if (addNewClickedCommand is null)
            {
                addNewClickedCommand = new(
                    () => OnAddNewClicked(),
                    () => machineDeviceService.CanOperate
                    );
            }

            return addNewClickedCommand;
        }
    }

    public MachineAndMonitoringDeviceListViewModel MachineAndDeviceListViewModel { get; private set; }

    /// <summary>
    /// Cached like AddNewClickedCommand; it can run only when the logging service reports a target,
    /// which OnLoggingButtonClicked depends on because it calls First() on the targets.
    /// </summary>
    public DelegateCommand LoggingButtonClickedCommand
    {
        get
        {
            if (loggingButtonClickedCommand is null)
            {
                loggingButtonClickedCommand = new(
                    () => OnLoggingButtonClicked(),
                    () => loggingService.HasLoggingTarget()
                    );
            }
            return loggingButtonClickedCommand;
        }
    }
    /// <summary>
    /// A new collection is built on every read, so each change notification for this name makes the
    /// view rebuild its buttons.
    /// </summary>
    public ObservableCollection<object> DigitalMaintenanceLogButtonItems
        => GetDigitalMaintenanceLogButtonItems();

    /// <summary>
    /// The parameter is the machine Guid bound to each button, and the command can always execute.
    /// </summary>
    public DelegateCommand<Guid> DigitalMaintenanceLogButtonItemClickedCommand
    {
        get
        {
            if (digitalMaintenanceLogItemClickedCommand is null)
            {
                digitalMaintenanceLogItemClickedCommand = new(
                    (machineId) => OnDigitalMaintenanceLogButtonItemClicked(machineId),
                    (machineId) => true
                    );
            }
            return digitalMaintenanceLogItemClickedCommand;
        }
    }


    private readonly SharedInstanceContainer serviceContainer;
    private readonly IModalPopupService modalPopupService;
    private readonly IProjectService projectService;
    private readonly IMachineAndMonitoringDevicesService machineDeviceService;
    private readonly IMachineConditionDataService machineConditionDataService;
    private readonly ILoggingService loggingService;
    private readonly IDigitalMaintenanceLogService digitalMaintenanceLogService;

    /// <summary>
    /// Written by each read of IsAddMachineAndMonitoringEnable; that getter returns the fresh value
    /// and never reads this field.
    /// </summary>
    private bool isAddMachineAndMonitoringEnable = true;
    private DelegateCommand? addNewClickedCommand;
    private DelegateCommand? loggingButtonClickedCommand;
    private DelegateCommand<Guid>? digitalMaintenanceLogItemClickedCommand;


    /// <summary>
    /// Each of the three condition-data events only re-raises DigitalMaintenanceLogButtonItems,
    /// which makes the view rebuild the maintenance-log buttons from GetTargets.
    /// </summary>
    private void RegistaerServiceEventHandler()
    {
        machineConditionDataService.NormalAndAbnormalDataRegistered += (s, e) =>
        {
            RaisePropertyChanged(nameof(DigitalMaintenanceLogButtonItems));
        };

        machineConditionDataService.NormalDataUnregistered += (s, e) =>
        {
            RaisePropertyChanged(nameof(DigitalMaintenanceLogButtonItems));
        };

        machineConditionDataService.AbnormnalDataUnregistered += (s, e) =>
        {
            RaisePropertyChanged(nameof(DigitalMaintenanceLogButtonItems));
        };
    }

    /// <summary>
    /// The list passes its payload in the sender: a machine Guid for machine-level actions, or a
    /// Tuple&lt;Guid, Guid&gt; for abnormal-condition actions, whose items become two constructor
    /// arguments. A sender of any other type is ignored. Popup actions subscribe CloseRequested
    /// before ShowModalPopup so that closing runs OnModalPopupClosed, while navigation actions are
    /// re-raised on this view model's own events.
    /// </summary>
    private void RegisterMachineAndDeviceListViewModelEventHandler()
    {
        MachineAndDeviceListViewModel.K7tmReadLogDataClicked += (s, e) =>
        {
            if (s is Guid guid)
            {
                var viewModel = new K7tmReadLogDataViewModel(serviceContainer, guid);
                viewModel.CloseRequested += (f, i) => OnModalPopupClosed();
                modalPopupService.ShowModalPopup(this, viewModel);
            }
        };

        MachineAndDeviceListViewModel.ChangeMachineNameClicked += (s, e) =>
        {
            if (s is Guid machineId)
            {
                var viewModel = new MachineNameChangeViewModel(serviceContainer, machineId);
                viewModel.CloseRequested += (f, i) => OnModalPopupClosed();
                modalPopupService.ShowModalPopup(this, viewModel);
            }
        };

        MachineAndDeviceListViewModel.DeleteMachineClicked += (s, e) =>
        {
            if (s is Guid machineId)
            {
                var viewModel = new MachineDeviceDeleteViewModel(serviceContainer, machineId);
                viewModel.CloseRequested += (f, i) => OnModalPopupClosed();
                modalPopupService.ShowModalPopup(this, viewModel);
            }
        };

        MachineAndDeviceListViewModel.AddAbnormalConditionClicked += (s, e) =>
        {
            if (s is Guid machineId)
            {
                var viewModel = new AbnormalConditionAddViewModel(serviceContainer, machineId);
                viewModel.CloseRequested += (f, i) => OnModalPopupClosed();
                modalPopupService.ShowModalPopup(this, viewModel);
            }
        };

        MachineAndDeviceListViewModel.BasicSettingsViewRequest += (s, e) =>
        {
            if (s is Guid guid)
            {
                BasicSettingsViewRequest?.Invoke(guid, EventArgs.Empty);
            }
        };

        MachineAndDeviceListViewModel.AlarmSettingsViewRequest += (s, e) =>
        {
            if (s is Guid guid)
            {
                AlarmSettingsViewRequest?.Invoke(guid, EventArgs.Empty);
            }
        };

        MachineAndDeviceListViewModel.AnalysisViewRequested += (s, e) =>
        {
            if (s is Tuple<Guid, Guid> tuple)
            {
                AnalysisViewRequest?.Invoke(tuple, e);
            }
        };

        MachineAndDeviceListViewModel.RenameAbnormalConditionClicked += (s, e) =>
        {
            if (s is Tuple<Guid, Guid> tuple)
            {
                var viewModel = new AbnormalConditionRenameViewModel(serviceContainer, tuple.Item1, tuple.Item2);
                viewModel.CloseRequested += (f, i) => OnModalPopupClosed();
                modalPopupService.ShowModalPopup(this, viewModel);
            }
        };

        MachineAndDeviceListViewModel.DeleteAbnormalConditionClicked += (s, e) =>
        {
            if (s is Tuple<Guid, Guid> tuple)
            {
                var viewModel = new AbnormalConditionDeleteViewModel(serviceContainer, tuple.Item1, tuple.Item2);
                viewModel.CloseRequested += (f, i) => OnModalPopupClosed();
                modalPopupService.ShowModalPopup(this, viewModel);
            }
        };
    }


    /// <summary>
    /// A separator goes before every machine after the first, so machines A, B and C give A,
    /// separator, B, separator, C. With no CreateSeparator only the machines are added, and with no
    /// targets the collection is empty.
    /// </summary>
    private ObservableCollection<object> GetDigitalMaintenanceLogButtonItems()
    {
        List<Application.Machine.Machine> machines = digitalMaintenanceLogService.GetTargets();
        ObservableCollection<object> logButtonItems = new();

        foreach (var machine in machines)
        {
            if (logButtonItems.Count > 0 && CreateSeparator is not null)
            {
                logButtonItems.Add(CreateSeparator.Invoke()!);
            }
            logButtonItems.Add(machine!);
        }

        return logButtonItems;
    }

    private void OnAddNewClicked()
    {
        MachineDeviceAddViewModel viewModel = new(serviceContainer);
        viewModel.CloseRequested += (s, e) => OnModalPopupClosed();
        modalPopupService.ShowModalPopup(parent: this, viewModel: viewModel);
    }

    /// <summary>
    /// A null property name tells bindings that every property changed, so all computed getters
    /// here and on the list view model are evaluated again after any popup closes.
    /// </summary>
    private void OnModalPopupClosed()
    {
        RaisePropertyChanged(propertyName: null);
        MachineAndDeviceListViewModel.RaisePropertyChanged(propertyName: null);
    }

    private void OnLoggingButtonClicked()
    {
        // True when the first logging target's device is a K6pm. First() throws on an empty list,
        // and the command's CanExecute requires HasLoggingTarget.
        bool forKvt = loggingService.GetLoggingTargetMachineAndDevices().First().MonitoringDevice is K6pm;
        LoggingViewRequest?.Invoke(forKvt, new());
    }

    private void OnDigitalMaintenanceLogButtonItemClicked(Guid machineId)
    {
        DigitalMaintenanceLogViewRequest?.Invoke(machineId, EventArgs.Empty);
    }
}
