/*
 * Backs the K7tm alarm settings screen, where each alarm threshold is kept per channel in the
 * device's ChannelParameters list. Each threshold has a pair of properties: the QuantityParameter
 * itself, and a double that reads its value and stores edits through SetValueChange. Channel one
 * uses index 0 and channel two uses index 1, and ShowCH2 follows the device's two-channel flag.
 * The view model finds its device in the project by id, then reads or writes all alarm settings
 * through the K7tm communication service, shown via a CommunicationViewModel. Edits and failed
 * transfers clear the match and completion flags, and successful transfers set the match flag that
 * CanForward reads.
 */
using DDTool.Application.AlarmSettings;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Application.Project;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7TM;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Communication;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DDTool.UI.Settings.AlarmSettings;

/// <summary>
/// Interaction logic for AlarmSettingsK7TMView.xaml
/// </summary>
public partial class AlarmSettingsK7TMView : UserControl
{
    public AlarmSettingsK7TMView()
    {
        InitializeComponent();
    }
}

internal class AlarmSettingsK7TMViewModel : AlarmSettingsBaseViewModel
{
    private readonly IK7tmCommunicationService communicationService;

    // logic
    private readonly K7tm device;

    /// <summary>
    /// This is built in the constructor with the validated device. It runs each read or write with
    /// a cancel id.
    /// </summary>
    private readonly CommunicationViewModel communicationViewModel;
    public override IMonitoringDevice MonitoringDevice => device;
    /// <summary>
    /// This is the same object as the device, viewed as a Modbus RTU slave so that its slave
    /// address can be passed to the service.
    /// </summary>
    private IModbusRtuSlave ModbusRtuSlave => device;

    // visibility
    public bool ShowCH2 => device.IsTwoCH;

    // btnAutoSetup
    public override bool CanForward => settingsMatchToDevice || MonitoringDevice.IsAlarmSettingsCompleted;

    /// <summary>
    /// The getter is a constant true.
    /// </summary>
    internal bool CanWrite => true;

    // parameters
    // --------
    public QuantityParameter HeaterDeteriorationAlarmValue_Warning_CH1 => device.ChannelParameters[0].HeaterDeteriorationAlarmValue_Warning;
    /// <summary>
    /// Unlike the K7ge view model, these setters do not raise a change for their own property name,
    /// only for CanForward.
    /// </summary>
    public double SelectedHeaterDeteriorationAlarmValue_Warning_CH1
    {
        get => device.ChannelParameters[0].HeaterDeteriorationAlarmValue_Warning.ValueAsDecimal;
        set
        {
            // With both flags cleared, CanForward is false after any edit until one of the flags
            // is set again.
            settingsMatchToDevice = false;
            MonitoringDevice.IsAlarmSettingsCompleted = false;
            SetValueChange(device.ChannelParameters[0].HeaterDeteriorationAlarmValue_Warning, value);
            RaisePropertyChanged(nameof(CanForward));
        }
    }
    // --------
    public QuantityParameter HeaterDeteriorationAlarmValue_Warning_CH2 => device.ChannelParameters[1].HeaterDeteriorationAlarmValue_Warning;
    /// <summary>
    /// Channel two maps to index 1 of ChannelParameters, the second entry. Whether it is visible is
    /// governed separately by ShowCH2.
    /// </summary>
    public double SelectedHeaterDeteriorationAlarmValue_Warning_CH2
    {
        get => device.ChannelParameters[1].HeaterDeteriorationAlarmValue_Warning.ValueAsDecimal;
        set
        {
            settingsMatchToDevice = false;
            MonitoringDevice.IsAlarmSettingsCompleted = false;
            SetValueChange(device.ChannelParameters[1].HeaterDeteriorationAlarmValue_Warning, value);
            RaisePropertyChanged(nameof(CanForward));
        }
    }

    // --------
    public QuantityParameter HeaterDeteriorationAlarmValue_Critical_CH1 => device.ChannelParameters[0].HeaterDeteriorationAlarmValue_Critical;
    /// <summary>
    /// Critical thresholds follow the same pattern as the warning ones: index 0 for channel one,
    /// and each edit clears both flags.
    /// </summary>
    public double SelectedHeaterDeteriorationAlarmValue_Critical_CH1
    {
        get => device.ChannelParameters[0].HeaterDeteriorationAlarmValue_Critical.ValueAsDecimal;
        set
        {
            settingsMatchToDevice = false;
            MonitoringDevice.IsAlarmSettingsCompleted = false;
            SetValueChange(device.ChannelParameters[0].HeaterDeteriorationAlarmValue_Critical, value);
            RaisePropertyChanged(nameof(CanForward));
        }
    }
    // --------
    public QuantityParameter HeaterDeteriorationAlarmValue_Critical_CH2 => device.ChannelParameters[1].HeaterDeteriorationAlarmValue_Critical;
    public double SelectedHeaterDeteriorationAlarmValue_Critical_CH2
    {
        get => device.ChannelParameters[1].HeaterDeteriorationAlarmValue_Critical.ValueAsDecimal;
        set
        {
            settingsMatchToDevice = false;
            MonitoringDevice.IsAlarmSettingsCompleted = false;
            SetValueChange(device.ChannelParameters[1].HeaterDeteriorationAlarmValue_Critical, value);
            RaisePropertyChanged(nameof(CanForward));
        }
    }

    // --------
    public QuantityParameter LastResistanceValueChangeRateAlarmValue_CH1 => device.ChannelParameters[0].LastResistanceValueChangeRateAlarmValue;
    /// <summary>
    /// Change-rate alarm values for each channel are handled the same way as the thresholds above.
    /// </summary>
    public double SelectedLastResistanceValueChangeRateAlarmValue_CH1
    {
        get => device.ChannelParameters[0].LastResistanceValueChangeRateAlarmValue.ValueAsDecimal;
        set
        {
            settingsMatchToDevice = false;
            MonitoringDevice.IsAlarmSettingsCompleted = false;
            SetValueChange(device.ChannelParameters[0].LastResistanceValueChangeRateAlarmValue, value);
            RaisePropertyChanged(nameof(CanForward));
        }
    }
    // --------
    public QuantityParameter LastResistanceValueChangeRateAlarmValue_CH2 => device.ChannelParameters[1].LastResistanceValueChangeRateAlarmValue;
    public double SelectedLastResistanceValueChangeRateAlarmValue_CH2
    {
        get => device.ChannelParameters[1].LastResistanceValueChangeRateAlarmValue.ValueAsDecimal;
        set
        {
            settingsMatchToDevice = false;
            MonitoringDevice.IsAlarmSettingsCompleted = false;
            SetValueChange(device.ChannelParameters[1].LastResistanceValueChangeRateAlarmValue, value);
            RaisePropertyChanged(nameof(CanForward));
        }
    }

    // --------
    public QuantityParameter HeaterBurnoutAlarmValue_Voltage_CH1 => device.ChannelParameters[0].HeaterBurnoutAlarmValue_Voltage;
    /// <summary>
    /// The burnout voltage and current values below use the same index mapping and the same flag
    /// clearing.
    /// </summary>
    public double SelectedHeaterBurnoutAlarmValue_Voltage_CH1
    {
        get => device.ChannelParameters[0].HeaterBurnoutAlarmValue_Voltage.ValueAsDecimal;
        set
        {
            settingsMatchToDevice = false;
            MonitoringDevice.IsAlarmSettingsCompleted = false;
            SetValueChange(device.ChannelParameters[0].HeaterBurnoutAlarmValue_Voltage, value);
            RaisePropertyChanged(nameof(CanForward));
        }
    }
    // --------
    public QuantityParameter HeaterBurnoutAlarmValue_Voltage_CH2 => device.ChannelParameters[1].HeaterBurnoutAlarmValue_Voltage;
    public double SelectedHeaterBurnoutAlarmValue_Voltage_CH2
    {
        get => device.ChannelParameters[1].HeaterBurnoutAlarmValue_Voltage.ValueAsDecimal;
        set
        {
            settingsMatchToDevice = false;
            MonitoringDevice.IsAlarmSettingsCompleted = false;
            SetValueChange(device.ChannelParameters[1].HeaterBurnoutAlarmValue_Voltage, value);
            RaisePropertyChanged(nameof(CanForward));
        }
    }

    // --------
    public QuantityParameter HeaterBurnoutAlarmValue_Current_CH1 => device.ChannelParameters[0].HeaterBurnoutAlarmValue_Current;
    public double SelectedHeaterBurnoutAlarmValue_Current_CH1
    {
        get => device.ChannelParameters[0].HeaterBurnoutAlarmValue_Current.ValueAsDecimal;
        set
        {
            settingsMatchToDevice = false;
            MonitoringDevice.IsAlarmSettingsCompleted = false;
            SetValueChange(device.ChannelParameters[0].HeaterBurnoutAlarmValue_Current, value);
            RaisePropertyChanged(nameof(CanForward));
        }
    }
    // --------
    public QuantityParameter HeaterBurnoutAlarmValue_Current_CH2 => device.ChannelParameters[1].HeaterBurnoutAlarmValue_Current;
    public double SelectedHeaterBurnoutAlarmValue_Current_CH2
    {
        get => device.ChannelParameters[1].HeaterBurnoutAlarmValue_Current.ValueAsDecimal;
        set
        {
            settingsMatchToDevice = false;
            MonitoringDevice.IsAlarmSettingsCompleted = false;
            SetValueChange(device.ChannelParameters[1].HeaterBurnoutAlarmValue_Current, value);
            RaisePropertyChanged(nameof(CanForward));
        }
    }

    internal AlarmSettingsK7TMViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId) : base(serviceContainer, machineAndDeviceId)
    {
        communicationService = serviceContainer.GetItem<IK7tmCommunicationService>();

        // logic
        MachineAndMonitoringDevice? machineAndDevice = projectService.Project.MachineAndMonitoringDevices.GetItem(this.machineAndDeviceId);
        Application.Machine.Machine? machine = machineAndDevice?.Machine;
        // The as cast yields null for a device that is not a K7tm. That case ends in the same
        // exception as a missing pair or machine.
        K7tm? device = machineAndDevice?.MonitoringDevice as K7tm;

        if (machineAndDevice == null || machine == null || device == null)
            throw new ArgumentNullException();

        this.device = device;

        // The notification is raised with no property name once the device is assigned. The
        // communication view model is created last, after validation.
        RaisePropertyChanged();
        communicationViewModel = new CommunicationViewModel(serviceContainer, device);
    }

    public override void SetDefaultValues()
    {
        // The flags are cleared only if this call returns true. Unlike the K7ge view model,
        // AlarmSettingsType is not touched here, since there is no AlarmSettingsInfo field.
        if (device.SetDefaultValuesToAlarmSettings())
        {
            settingsMatchToDevice = false;
            MonitoringDevice.IsAlarmSettingsCompleted = false;
        }

        RaisePropertyChanged();
    }

    /// <summary>
    /// The method is async void, so an exception thrown past the await does not reach the caller.
    /// Errors reported in the result are handled below.
    /// </summary>
    public override async void OnReadClicked()
    {
        // The service reads all alarm settings into the same K7tm object that the properties above
        // expose. The device IP and the byte-cast slave address identify the target.
        CommunicationResults result = await communicationViewModel.ShowCommunicatingWith(
            async cancelId => await communicationService.ReadAlarmSettings(MonitoringDevice.IpAddress, (byte)ModbusRtuSlave.SlaveAddress.Value, device, cancelId));

        // A failed or cancelled transfer leaves the device contents unknown, so the match is
        // dropped and completion is revoked; channels read before the failure are already stored,
        // so every binding is refreshed.
        if (result.IsAnyErrorOccured)
        {
            settingsMatchToDevice = false;
            MonitoringDevice.IsAlarmSettingsCompleted = false;
            RaisePropertyChanged();
            return;
        }

        // A successful read sets the match flag and leaves completion as it was, and CanForward
        // becomes true through the match alone.
        settingsMatchToDevice = true;
        RaisePropertyChanged();
    }

    public override async void OnWriteClicked()
    {
        CommunicationResults result = await communicationViewModel.ShowCommunicatingWith(
            async cancelId => await communicationService.WriteAlarmSettings(MonitoringDevice.IpAddress, (byte)ModbusRtuSlave.SlaveAddress.Value, device, cancelId));

        // A failed write raises only CanForward, whereas a failed read raises the nameless
        // notification.
        if (result.IsAnyErrorOccured)
        {
            settingsMatchToDevice = false;
            MonitoringDevice.IsAlarmSettingsCompleted = false;
            RaisePropertyChanged(nameof(CanForward));
            return;
        }

        // Success marks the shown values as matching the device.
        settingsMatchToDevice = true;
        RaisePropertyChanged();
    }
}
