using DDTool.Application.ReferenceRegistanceRegistrationService;
using DDTool.Application.Project;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7TM;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Common.Resources;
using DDTool.UI.Communication;
using DDTool.UI.Settings.BasicSettings.ModalPopup;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// View model for the K7TM reference resistance page. Measure reads the heater resistance of
    /// each channel as the K7TM communication service measures it, with the whole window locked,
    /// and registers the mean of each channel as its reference resistance; Write sends the
    /// references to the device. The page's completion is the device's trigger settings flag.
    /// </summary>
    internal class ReferenceResistanceSettingsK7TMViewModel : PropertyChangeNotifier, ISettingsPageViewModel
    {
        private readonly IModalPopupService modalPopupService;
        private readonly IK7tmCommunicationService k7tmCommunicationService;
        private readonly IReferenceRegistanceRegistrationService referenceRegistanceRegistrationService;
        private readonly K7tm k7tm;
        private readonly CommunicationViewModel communicationViewModel;
        private bool settingsMatchToDevice = false;
        private DelegateCommand? measureClickedCommand;

        /// <summary>
        /// False while a measurement runs: the whole window is to be locked; true when it ends.
        /// </summary>
        internal event EventHandler<bool>? EnableUIControlChanged;

        public bool CanForward => settingsMatchToDevice || k7tm.IsTriggerSettingsCompleted;

        public bool ShowCH2 => k7tm.IsTwoCH;

        public double ReferenceResistanceCH1Value => k7tm.ReferenceResistanceCH1.ValueAsDecimal;

        public double ReferenceResistanceCH2Value => k7tm.ReferenceResistanceCH2.ValueAsDecimal;

        /// <summary>
        /// The heater resistances (Ω) of the last measurement.
        /// </summary>
        public List<double> ResistancesCH1 { get; private set; } = [];

        public List<double> ResistancesCH2 { get; private set; } = [];

        /// <summary>
        /// Each measured resistance as its deviation from the reference, in %:
        /// (R − reference) / reference × 100; empty while the reference is 0.
        /// </summary>
        public List<double> ChangeRatesCH1 => ChangeRates(ResistancesCH1, ReferenceResistanceCH1Value);

        public List<double> ChangeRatesCH2 => ChangeRates(ResistancesCH2, ReferenceResistanceCH2Value);

        public bool IsMeasured => ResistancesCH1.Count > 0;

        public DelegateCommand MeasureClickedCommand => measureClickedCommand ??= new DelegateCommand(OnMeasureClicked, () => true);

        /// <summary>
        /// communicationViewModel: the communication popups to share with other pages; null, the
        /// page makes its own.
        /// </summary>
        internal ReferenceResistanceSettingsK7TMViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId, CommunicationViewModel? communicationViewModel)
        {
            modalPopupService = serviceContainer.GetItem<IModalPopupService>();
            k7tmCommunicationService = serviceContainer.GetItem<IK7tmCommunicationService>();
            referenceRegistanceRegistrationService = serviceContainer.GetItem<IReferenceRegistanceRegistrationService>();
            k7tm = serviceContainer.GetItem<IProjectService>().Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId)?.MonitoringDevice as K7tm
                ?? throw new ArgumentNullException(nameof(machineAndDeviceId));
            this.communicationViewModel = communicationViewModel ?? new CommunicationViewModel(serviceContainer, k7tm);
        }

        /// <summary>
        /// The channel count may have changed on the initial settings page.
        /// </summary>
        public void OnLoaded()
        {
            RaisePropertyChanged(null);
        }

        public void SetDefaultValues()
        {
            var changed = k7tm.ReferenceResistanceCH1.Value != k7tm.ReferenceResistanceCH1.DefaultValue
                || k7tm.ReferenceResistanceCH2.Value != k7tm.ReferenceResistanceCH2.DefaultValue;
            k7tm.ReferenceResistanceCH1.SetDefaultValue();
            k7tm.ReferenceResistanceCH2.SetDefaultValue();
            if (changed)
            {
                settingsMatchToDevice = false;
                k7tm.IsTriggerSettingsCompleted = false;
            }
            RaisePropertyChanged(null);
        }

        public async void OnReadClicked()
        {
            var results = await communicationViewModel.ShowCommunicatingWith(
                cancelId => k7tmCommunicationService.ReadReferenceResistance(k7tm.IpAddress, (byte)k7tm.SlaveAddress.Value, k7tm, cancelId));
            OnTransferred(results);
        }

        public async void OnWriteClicked()
        {
            var results = await communicationViewModel.ShowCommunicatingWith(
                cancelId => k7tmCommunicationService.WriteReferenceResistance(k7tm.IpAddress, (byte)k7tm.SlaveAddress.Value, k7tm, cancelId));
            OnTransferred(results);
        }

        public void PostExecuteOnGoHome()
        {
        }

        public void PostExecuteOnBack()
        {
        }

        public Task<bool> PreExecuteOnProgress() => Task.FromResult(true);

        public void PostExecuteOnProgress()
        {
        }

        private void OnTransferred(CommunicationResults results)
        {
            if (results.IsAnyErrorOccured)
            {
                settingsMatchToDevice = false;
                k7tm.IsTriggerSettingsCompleted = false;
                RaisePropertyChanged(nameof(CanForward));
                return;
            }
            settingsMatchToDevice = true;
            RaisePropertyChanged(null);
        }

        /// <summary>
        /// A failed reading or Cancel ends the measurement at once; its popup is shown and nothing
        /// is registered.
        /// </summary>
        private async void OnMeasureClicked()
        {
            EnableUIControlChanged?.Invoke(this, false);
            var results = await communicationViewModel.ShowCommunicatingWith(
                cancelId => k7tmCommunicationService.MeasureHeaterResistance(k7tm.IpAddress, (byte)k7tm.SlaveAddress.Value, k7tm, cancelId),
                confirmCompleted: false, forRepetitionProcess: true);
            EnableUIControlChanged?.Invoke(this, true);
            if (results.IsAnyErrorOccured) { return; }

            var (ch1, ch2) = results.Option;

            ResistancesCH1 = ch1;
            ResistancesCH2 = ch2;
            referenceRegistanceRegistrationService.RegisterReferenceResistance(k7tm, 0, ch1);
            if (k7tm.IsTwoCH)
            {
                referenceRegistanceRegistrationService.RegisterReferenceResistance(k7tm, 1, ch2);
            }
            settingsMatchToDevice = false;
            k7tm.IsTriggerSettingsCompleted = false;
            RaisePropertyChanged(null);
            modalPopupService.ShowModalPopup(this, new NotifyReferenceResistanceSettingsViewModel { Msg = ResourceManagers.GetApplicationString("ReferenceResistanceRegistered") });
        }

        private static List<double> ChangeRates(List<double> resistances, double reference)
        {
            return reference == 0 ? [] : resistances.Select(r => (r - reference) / reference * 100).ToList();
        }
    }
}
