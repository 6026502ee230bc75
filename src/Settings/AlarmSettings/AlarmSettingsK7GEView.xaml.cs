/*
 * Backs the K7ge alarm settings screen. Its view model exposes the device's two alarm values for
 * binding and reads or writes them through the K7ge communication service. Edits and device reads
 * both land on the same K7ge object. Any edit or failed transfer clears the match and completion
 * flags, and a successful read or write sets the match flag, which CanForward reads.
 */
using DDTool.Application.AlarmSettings;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Application.Project;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7GE;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Communication;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DDTool.UI.Settings.AlarmSettings;

/// <summary>
/// Interaction logic for AlarmSettingsK7GEView.xaml
/// </summary>
public partial class AlarmSettingsK7GEView : UserControl
{
    public AlarmSettingsK7GEView()
    {
        InitializeComponent();
    }
}

internal class AlarmSettingsK7GEViewModel : AlarmSettingsBaseViewModel
{
    private readonly IK7geCommunicationService k7geCommunicationService;

    // logic
    private readonly AlarmSettingsInfo alarmSettingsInfo;
    private readonly K7ge k7ge;

    private readonly CommunicationViewModel communicationViewModel;
    public override IMonitoringDevice MonitoringDevice => k7ge;
    /// <summary>
    /// This is the same K7ge object seen through its Modbus RTU slave interface. It is used only to
    /// supply the slave address for reads and writes.
    /// </summary>
    private IModbusRtuSlave ModbusRtuSlave => k7ge;

    // btnAutoSetup
    public override bool CanForward => settingsMatchToDevice || MonitoringDevice.IsAlarmSettingsCompleted;

    /// <summary>
    /// The getter is a constant, so writing is never disabled by this view model.
    /// </summary>
    internal bool CanWrite => true;

    // parameters
    // --------
    public QuantityParameter AlarmValue1 => k7ge.AlarmValue1;
    public double AlarmValue1Value
    {
        get => k7ge.AlarmValue1.ValueAsDecimal;
        set
        {
            // An edit means the device may no longer hold what is shown, so both flags are cleared
            // before the value is stored. CanForward is re-announced because it depends on those
            // flags.
            MonitoringDevice.IsAlarmSettingsCompleted = false;
            settingsMatchToDevice = false;
            SetValueChange(k7ge.AlarmValue1, value);
            RaisePropertyChanged(nameof(AlarmValue1Value));
            RaisePropertyChanged(nameof(CanForward));
        }
    }
    // --------
    public QuantityParameter AlarmValue2 => k7ge.AlarmValue2;
    public double AlarmValue2Value
    {
        get => k7ge.AlarmValue2.ValueAsDecimal;
        set
        {
            MonitoringDevice.IsAlarmSettingsCompleted = false;
            settingsMatchToDevice = false;
            SetValueChange(k7ge.AlarmValue2, value);
            RaisePropertyChanged(nameof(AlarmValue2Value));
            RaisePropertyChanged(nameof(CanForward));
        }
    }


    internal AlarmSettingsK7GEViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId) : base(
        serviceContainer, machineAndDeviceId)
    {
        k7geCommunicationService = serviceContainer.GetItem<IK7geCommunicationService>();

        // logic
        MachineAndMonitoringDevice? machineAndDevice = projectService.Project.MachineAndMonitoringDevices.GetItem(this.machineAndDeviceId);
        Application.Machine.Machine? machine = machineAndDevice?.Machine;
        K7ge? k7ge = machineAndDevice?.MonitoringDevice as K7ge;

        // A missing pair, a pair without a machine, or a device that is not a K7ge all end in the
        // same exception, so the view model is never built without its device.
        if (machineAndDevice == null || machine == null || k7ge == null)
            throw new ArgumentNullException();

        alarmSettingsInfo = machineAndDevice.AlarmSettingsInfo;
        this.k7ge = k7ge;

        RaisePropertyChanged();

        communicationViewModel = new CommunicationViewModel(serviceContainer, k7ge);
    }

    public override void SetDefaultValues()
    {
        // The flags are cleared only when this call returns true, otherwise the earlier match
        // state is kept. The settings type is marked Default either way.
        if (k7ge.SetDefaultValuesToAlarmSettings())
        {
            settingsMatchToDevice = false;
            MonitoringDevice.IsAlarmSettingsCompleted = false;
        }
        alarmSettingsInfo.AlarmSettingsType = AlarmSettingsTypes.Default;
        RaisePropertyChanged();
    }

    public override async void OnReadClicked()
    {
        // The read fills the K7ge object in place, and the slave address is cast to byte for the
        // call.
        CommunicationResults result = await communicationViewModel.ShowCommunicatingWith(
            async cancelId => await k7geCommunicationService.ReadAlarmSettings(MonitoringDevice.IpAddress, (byte)ModbusRtuSlave.SlaveAddress.Value, k7ge, cancelId));

        // On failure only CanForward is re-announced, so the other bindings are not refreshed.
        if (result.IsAnyErrorOccured)
        {
            settingsMatchToDevice = false;
            MonitoringDevice.IsAlarmSettingsCompleted = false;
            RaisePropertyChanged(nameof(CanForward));
            return;
        }

        // After a successful read CanForward becomes true through the match flag alone, and the
        // settings type is reset to Default.
        settingsMatchToDevice = true;
        alarmSettingsInfo.AlarmSettingsType = AlarmSettingsTypes.Default;
        RaisePropertyChanged();
    }

    public override async void OnWriteClicked()
    {
        // Unlike a read, a successful write leaves AlarmSettingsType unchanged.
        CommunicationResults result = await communicationViewModel.ShowCommunicatingWith(
            async cancelId => await k7geCommunicationService.WriteAlarmSettings(MonitoringDevice.IpAddress, (byte)ModbusRtuSlave.SlaveAddress.Value, k7ge, cancelId));

        if (result.IsAnyErrorOccured)
        {
            settingsMatchToDevice = false;
            MonitoringDevice.IsAlarmSettingsCompleted = false;
            RaisePropertyChanged(nameof(CanForward));
            return;
        }

        settingsMatchToDevice = true;
        RaisePropertyChanged();
    }
}
