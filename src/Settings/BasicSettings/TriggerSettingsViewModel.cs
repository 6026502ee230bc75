/*
 * Backs the trigger settings page for one K7dd device, binding its trigger mode, source,
 * classification, level, delay, measure count and hysteresis straight to the shared k7dd object.
 * Each setter first asks the monitoring device service whether the change needs confirmation; if
 * so, a modal popup opens and the value is applied through ModifyTriggerSettings only when the
 * user presses Ok. Trigger feature data can be captured from the device or loaded from a file,
 * after which a default source and reference feature are picked. Read and write exchanges with the
 * device, together with the device's completion flag, decide whether the page may move forward.
 */
using DDTool.Application.Project;
using DDTool.Application.MonitoringDevices;
using DDTool.Application.MachineConditionData;
using DDTool.UI.Common.Resources;
using DDTool.Infrastructure.Utilities;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Domain.Analysis;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.Dialog;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Communication;
using DDTool.UI.Settings.BasicSettings.ModalPopup;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Threading.Tasks;
using DDTool.Domain.Communication;

namespace DDTool.UI.Settings.BasicSettings
{

    /// <summary>
    /// Implements the settings page contract: the CanForward gate, default values, read and write
    /// with the device, and navigation hooks.
    /// </summary>
    internal class TriggerSettingsViewModel : PropertyChangeNotifier, ISettingsPageViewModel
    {
        private readonly IModalPopupService modalPopupService;
        private readonly IProjectService projectService;
        private readonly IMonitoringDeviceService monitoringDeviceService;
        private readonly IMachineConditionDataService machineConditionDataService;
        private readonly IK7ddCommunicationService k7ddCommunicationService;
        /// <summary>
        /// Key of this page's entry in the project, also used to register captured or file-loaded
        /// trigger features against that entry.
        /// </summary>
        private readonly Guid machineAndDeviceId;
        private readonly K7dd k7dd;
        private readonly CommunicationViewModel communicationViewModel;
        /// <summary>
        /// True only after a read or write with the device ends without error; every edit of a
        /// device setting, every confirmed change, feature load or failed exchange sets it back to
        /// false.
        /// </summary>
        private bool settingsMatchToDevice = false;
        /// <summary>
        /// The page may advance when the local values were just read from or written to the device,
        /// or when the device already marks its trigger settings as completed.
        /// </summary>
        private bool CanForward => settingsMatchToDevice || this.MonitoringDevice.IsTriggerSettingsCompleted;
        bool ISettingsPageViewModel.CanForward => this.CanForward;

        /// <summary>
        /// Both properties return the same k7dd instance, seen through the interfaces that supply
        /// the IP address and the Modbus RTU slave address.
        /// </summary>
        private IMonitoringDevice MonitoringDevice => k7dd;
        private IModbusRtuSlave ModbusRtuSlave => k7dd;

        public TriggerModes SelectedTriggerMode
        {
            get => k7dd.TriggerMode;
            set
            {
                // When confirmation is needed the value is not stored here; the popup's Ok handler
                // applies it later, and that handler's full refresh makes the control re-read the
                // model value when the user cancels.
                if (monitoringDeviceService.NeedTriggerSettingsChangeConfirmation(k7dd, nameof(K7dd.TriggerMode), value))
                {
                    ShowSettingsConfirmation(nameof(K7dd.TriggerMode), value);
                    return;
                }

                k7dd.TriggerMode = value;
                settingsMatchToDevice = false;
                // A null name refreshes every binding rather than only the mode.
                RaisePropertyChanged(null);
            }
        }

        DelegateCommand readTriggerFeaturesClickedCommand;
        public DelegateCommand ReadTriggerFeaturesClickedCommand
        {
            // Created on first access; it can execute only while the machine condition data
            // service reports CanOperate.
            get
            {
                if (this.readTriggerFeaturesClickedCommand == null)
                {
                    this.readTriggerFeaturesClickedCommand = new DelegateCommand(
                        () =>
                        {
                            this.OnReadTriggerFeaturesClicked();
                        },
                        () => this.machineConditionDataService.CanOperate);
                }
                return this.readTriggerFeaturesClickedCommand;
            }
        }

        DelegateCommand loadTriggerFeaturesFileClickedCommand;
        public DelegateCommand LoadTriggerFeaturesFileClickedCommand
        {
            get
            {
                if (this.loadTriggerFeaturesFileClickedCommand == null)
                {
                    this.loadTriggerFeaturesFileClickedCommand = new DelegateCommand(
                        () =>
                        {
                            this.OnLoadTriggerFeaturesFileClicked();
                        },
                        () => this.machineConditionDataService.CanOperate);
                }
                return this.loadTriggerFeaturesFileClickedCommand;
            }
        }

        public List<LoggingParameter> TriggerFeatures
        {
            get
            {
                // A fresh copy of the device's feature list on each get, so the binding never
                // holds the device's own collection; the LoggingParameter items themselves are
                // shared.
                return new List<LoggingParameter>(this.k7dd.TriggerFeatures);
            }
        }

        public bool IsTriggerFeaturesDataExisted
        {
            get
            {
                // Features whose Values is null count as empty, so this is true only when at least
                // one feature has one or more values.
                return this.TriggerFeatures.Any(x => x.Values != null && x.Values.Any());
            }
        }

        public LoggingParameter SelectedTriggerSource
        {
            // Matched by Features rather than by reference, so the entry from the current feature
            // list is returned even when TriggerSource holds a different LoggingParameter
            // instance; null when nothing matches.
            get => this.k7dd.TriggerFeatures
                .FirstOrDefault(f => f.Features == this.k7dd.TriggerSource?.Features);

            set
            {
                // While a capture or file load is running, the default source pick skips the
                // confirmation popup.
                if (monitoringDeviceService.NeedTriggerSettingsChangeConfirmation(k7dd, nameof(K7dd.TriggerSource), value)
                    && !isOnTriggerFeaturesCapturing)
                {
                    ShowSettingsConfirmation(nameof(K7dd.TriggerSource), value);
                    return;
                }

                this.k7dd.TriggerSource = value;
                // A new source invalidates the old level, so the level is reset to 0, as on the
                // confirmed path; the source change above already passed the confirmation check.
                this.k7dd.TriggerLevel.SetValue(0);
                // Properties shown alongside the source, including the level just reset to 0, are
                // re-read by their bindings.
                RaisePropertyChanged(nameof(TriggerLevel));
                RaisePropertyChanged(nameof(TriggerLevelValue));
                RaisePropertyChanged(nameof(OuterTriggerSignal));
                RaisePropertyChanged(nameof(TriggerSourceValues));
                RaisePropertyChanged(nameof(DelayCountValue));
                RaisePropertyChanged(nameof(MeasureCountValue));
                RaisePropertyChanged(nameof(Hysteresis));
                RaisePropertyChanged(nameof(HysteresisValue));

                this.settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        /// <summary>
        /// With features [A, B, C] and source B this is 1; it is also 0 when no feature matches.
        /// </summary>
        public int SelectedTriggerSourceIndex => this.GetSelectedTriggerFeatureIndex();

        public List<int> OuterTriggerSignal
        {
            get
            {
                return new List<int>(this.k7dd.OuterTriggerSignal);
            }
        }

        public List<double> TriggerSourceValues
        {
            get
            {
                // Empty list when there is no selected source or its Values is null.
                return new List<double>(this.SelectedTriggerSource?.Values ?? new List<double>());
            }
        }

        public int SamplingInterval => this.k7dd.ParameterCalculationCycleAsMilliSeconds;

        public TriggerClassifications SelectedTriggerClassification
        {
            get
            {
                return this.k7dd.TriggerClassification;
            }
            set
            {
                if (monitoringDeviceService.NeedTriggerSettingsChangeConfirmation(k7dd, nameof(K7dd.TriggerClassification), value))
                {
                    ShowSettingsConfirmation(nameof(K7dd.TriggerClassification), value);
                    return;
                }

                this.k7dd.TriggerClassification = value;

                RaisePropertyChanged(nameof(SelectedTriggerClassification));

                this.settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        /// <summary>
        /// True once the device's trigger settings are completed; OnTriggerLevelDraggedOnProtected
        /// then handles the confirmation for a level drag.
        /// </summary>
        public bool ProtectTriggerLevelDrag => this.MonitoringDevice.IsTriggerSettingsCompleted;

        public QuantityParameter TriggerLevel => this.k7dd.TriggerLevel;

        public double TriggerLevelValue
        {
            get => this.k7dd.TriggerLevel.ValueAsDecimal;
            set
            {

                if (monitoringDeviceService.NeedTriggerSettingsChangeConfirmation(k7dd, nameof(K7dd.TriggerLevel), value))
                {
                    ShowSettingsConfirmation(nameof(K7dd.TriggerLevel), value);
                    return;
                }

                // Same confirm-or-apply pattern as the mode, but only this value and CanForward
                // are notified.
                this.k7dd.TriggerLevel.SetValue(value);
                RaisePropertyChanged(nameof(TriggerLevelValue));
                this.settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        public QuantityParameter DelayCount => this.k7dd.DelayCount;

        public int DelayCountValue
        {
            get => this.k7dd.DelayCount.Value;
            set
            {
                if (monitoringDeviceService.NeedTriggerSettingsChangeConfirmation(k7dd, nameof(K7dd.DelayCount), value))
                {
                    ShowSettingsConfirmation(nameof(K7dd.DelayCount), value);
                    return;
                }

                this.k7dd.DelayCount.SetValue(value);
                RaisePropertyChanged(nameof(DelayCountValue));
                this.settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        public QuantityParameter MeasureCount => this.k7dd.MeasureCount;

        public int MeasureCountValue
        {
            get => this.k7dd.MeasureCount.Value;
            set
            {
                if (monitoringDeviceService.NeedTriggerSettingsChangeConfirmation(k7dd, nameof(K7dd.MeasureCount), value))
                {
                    ShowSettingsConfirmation(nameof(K7dd.MeasureCount), value);
                    return;
                }

                this.k7dd.MeasureCount.SetValue(value);
                RaisePropertyChanged(nameof(MeasureCountValue));

                this.settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        public QuantityParameter Hysteresis => this.k7dd.Hysteresis;

        public double HysteresisValue
        {
            get => this.k7dd.Hysteresis.ValueAsDecimal;
            set
            {
                if (monitoringDeviceService.NeedTriggerSettingsChangeConfirmation(k7dd, nameof(K7dd.Hysteresis), value))
                {
                    ShowSettingsConfirmation(nameof(K7dd.Hysteresis), value);
                    return;
                }

                this.k7dd.Hysteresis.SetValue(value);
                RaisePropertyChanged(nameof(HysteresisValue));
                this.settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        /// <summary>
        /// A second feature shown for reference; it lives only in this view model, is never written
        /// to k7dd and is never checked for confirmation.
        /// </summary>
        private LoggingParameter selectedOtherTriggerFeature;
        public LoggingParameter SelectedOtherTriggerFeature
        {
            get => this.selectedOtherTriggerFeature;
            set
            {
                // Decimal places and values follow the selection, so both are re-notified after it
                // changes.
                this.SetProperty(ref this.selectedOtherTriggerFeature, value, nameof(this.SelectedOtherTriggerFeature));
                RaisePropertyChanged(nameof(OtherFeaturesDecimalPlace));
                RaisePropertyChanged(nameof(OtherFeatureValues));
            }
        }

        /// <summary>
        /// With no reference feature selected, null is passed to GetDecimalPlace.
        /// </summary>
        public int OtherFeaturesDecimalPlace => k7dd.GetDecimalPlace(this.SelectedOtherTriggerFeature?.Features);

        public List<double> OtherFeatureValues
        {
            get
            {
                return new List<double>(this.SelectedOtherTriggerFeature?.Values ?? new List<double>());
            }
        }

        internal TriggerSettingsViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId)
        {
            this.modalPopupService = serviceContainer.GetItem<IModalPopupService>();
            this.projectService = serviceContainer.GetItem<IProjectService>();
            monitoringDeviceService = serviceContainer.GetItem<IMonitoringDeviceService>();
            this.machineConditionDataService = serviceContainer.GetItem<IMachineConditionDataService>();
            this.k7ddCommunicationService = serviceContainer.GetItem<IK7ddCommunicationService>();
            this.machineAndDeviceId = machineAndDeviceId;
            var machineAndDevice = projectService.Project.MachineAndMonitoringDevices.GetItem(this.machineAndDeviceId);
            // A missing entry and a device that is not a K7dd both throw ArgumentNullException, so
            // no page is built without a K7dd.
            if (machineAndDevice?.MonitoringDevice is not K7dd k7dd)
            {
                throw new ArgumentNullException();
            }
            this.k7dd = k7dd;
            // One CommunicationViewModel per page, bound to this device, runs every device
            // exchange and capture below.
            this.communicationViewModel = new CommunicationViewModel(serviceContainer, k7dd);
        }

        void ISettingsPageViewModel.SetDefaultValues()
        {
            // The flags are cleared only when SetDefaultValuesToTriggerSettings returns true; the
            // value properties are re-notified either way.
            if (this.k7dd.SetDefaultValuesToTriggerSettings())
            {
                this.settingsMatchToDevice = false;
                MonitoringDevice.IsTriggerSettingsCompleted = false;
                RaisePropertyChanged(nameof(CanForward));
            }

            RaisePropertyChanged(nameof(SelectedTriggerMode));
            RaisePropertyChanged(nameof(SelectedTriggerClassification));
            RaisePropertyChanged(nameof(TriggerLevelValue));
            RaisePropertyChanged(nameof(DelayCountValue));
            RaisePropertyChanged(nameof(MeasureCountValue));
            RaisePropertyChanged(nameof(HysteresisValue));
        }

        async void ISettingsPageViewModel.OnReadClicked()
        {
            // The exchange runs inside the communication view model, which supplies the cancel id;
            // in the default unchecked context the byte cast keeps only the low eight bits of the
            // slave address, so 300 becomes 44.
            var communicationResults = await this.communicationViewModel.ShowCommunicatingWith(
                async cancelId => await this.k7ddCommunicationService.ReadTriggerSettings(
                    this.MonitoringDevice.IpAddress,
                    (byte)this.ModbusRtuSlave.SlaveAddress.Value,
                    this.k7dd,
                    cancelId));

            // On any error both the match flag and the device's completion flag are cleared, so
            // CanForward turns false until a later clean read or write.
            if (communicationResults.IsAnyErrorOccured)
            {
                this.settingsMatchToDevice = false;
                MonitoringDevice.IsTriggerSettingsCompleted = false;
                RaisePropertyChanged(nameof(CanForward));
                return;
            }

            // A clean read may have replaced any trigger value in k7dd, so all bindings are
            // refreshed.
            this.settingsMatchToDevice = true;
            RaisePropertyChanged(null);
        }

        async void ISettingsPageViewModel.OnWriteClicked()
        {
            var communicationResults = await this.communicationViewModel.ShowCommunicatingWith(
                async cancelId => await this.k7ddCommunicationService.WriteTriggerSettings(
                    this.MonitoringDevice.IpAddress,
                    (byte)this.ModbusRtuSlave.SlaveAddress.Value,
                    this.k7dd,
                    cancelId));

            // Same failure handling as a read.
            if (communicationResults.IsAnyErrorOccured)
            {
                this.settingsMatchToDevice = false;
                MonitoringDevice.IsTriggerSettingsCompleted = false;
                RaisePropertyChanged(nameof(CanForward));
                return;
            }

            // After a clean write the device holds the local values, so the page may go forward.
            this.settingsMatchToDevice = true;
            RaisePropertyChanged(null);
        }

        internal void OnTriggerLevelDraggedOnProtected()
        {
            // Asks whether the protected level may change without a new value; when confirmation
            // is needed, the popup carries an empty property name and null, which
            // ModifyTriggerSettings receives on Ok.
            if (monitoringDeviceService.NeedTriggerSettingsChangeConfirmation(k7dd, nameof(K7dd.TriggerLevel), null))
            {
                ShowSettingsConfirmation("", null);
                return;
            }
        }

        private int GetSelectedTriggerFeatureIndex()
        {
            var selectedTriggerFeature = this.k7dd.TriggerFeatures
                .FirstOrDefault(f => f.Features == this.k7dd.TriggerSource?.Features);
            // No match gives 0, the same index as the first feature.
            if (selectedTriggerFeature is null) { return 0; }
            return this.k7dd.TriggerFeatures.ToList().IndexOf(selectedTriggerFeature);
        }

        /// <summary>
        /// Read only by the SelectedTriggerSource setter; true from the start of a capture or file
        /// load until its end or early return.
        /// </summary>
        private bool isOnTriggerFeaturesCapturing = false;
        private async void OnReadTriggerFeaturesClicked()
        {
            // Set before the capture so that the default source assignment below skips the
            // confirmation popup.
            this.isOnTriggerFeaturesCapturing = true;
            // Requests data for the trigger feature channels that match the device's wiring
            // method.
            var (triggerFeaturesDataSet, collectedDateTime) = await this.communicationViewModel.GetMachineConditionData(
                K7ddFeaturesIndex.GetTriggerFeaturesChannelIndexes(this.k7dd.WiringMethod),
                0
                );

            // A null data set or a missing collection time means nothing was captured; the flag is
            // reset and the settings stay untouched.
            if (triggerFeaturesDataSet is null || !collectedDateTime.HasValue)
            {
                this.isOnTriggerFeaturesCapturing = false;
                return;
            }
            // The captured set is registered for this entry before k7dd.TriggerFeatures is
            // checked.
            this.machineConditionDataService.RegisterTriggerFeatures(this.machineAndDeviceId, triggerFeaturesDataSet);

            // Defaults are picked only when every feature has values: the source becomes the
            // feature named by the I_RMS resource string and the reference the FREQ one, each null
            // if absent.
            if (!this.k7dd.TriggerFeatures.Any(f => f.Values is null || f.Values.Count == 0))
            {
                this.SelectedTriggerSource = this.k7dd.TriggerFeatures.FirstOrDefault(
                    x => x.Features.Name == ResourceManagers.GetDomainFeaturesString("I_RMS")
                );
                this.SelectedOtherTriggerFeature = this.k7dd.TriggerFeatures.FirstOrDefault(
                    x => x.Features.Name == ResourceManagers.GetDomainFeaturesString("FREQ")
                );
            }

            // After new feature data both forward flags are cleared, so the page cannot advance
            // until a read or write succeeds or the device is marked completed again.
            this.isOnTriggerFeaturesCapturing = false;
            settingsMatchToDevice = false;
            MonitoringDevice.IsTriggerSettingsCompleted = false;
            RaisePropertyChanged(null);
            return;
        }

        private void OnLoadTriggerFeaturesFileClicked()
        {
            // Same flow as the device capture, but synchronous; a null or empty path from the
            // dialog resets the flag and changes nothing.
            this.isOnTriggerFeaturesCapturing = true;
            var filePath = CommonDialog.OpenFeaturesFileDialog();
            if (string.IsNullOrEmpty(filePath))
            {
                this.isOnTriggerFeaturesCapturing = false;
                return;
            }
            this.machineConditionDataService.RegisterTriggerFeaturesFromFile(this.machineAndDeviceId, filePath);

            if (!this.k7dd.TriggerFeatures.Any(f => f.Values is null || f.Values.Count == 0))
            {
                this.SelectedTriggerSource = this.k7dd.TriggerFeatures.FirstOrDefault(
                    x => x.Features.Name == ResourceManagers.GetDomainFeaturesString("I_RMS")
                );
                this.SelectedOtherTriggerFeature = this.k7dd.TriggerFeatures.FirstOrDefault(
                    x => x.Features.Name == ResourceManagers.GetDomainFeaturesString("FREQ")
                );
            }

            this.isOnTriggerFeaturesCapturing = false;
            settingsMatchToDevice = false;
            MonitoringDevice.IsTriggerSettingsCompleted = false;
            RaisePropertyChanged(null);
            return;
        }

        private void ShowSettingsConfirmation(string propertyName, object value)
        {
            // The pending property name and value are captured by the close handler, so each popup
            // applies only the change that opened it.
            var confirmationViewModel = new SettingsChangeConfirmationViewModel(BasicSettingsPages.Trigger);
            confirmationViewModel.ModelDevice = Domain.MonitoringDevice.Models.K7DD;
            confirmationViewModel.CloseRequested += (s, e) =>
            {
                OnConfirmationClosed(e, propertyName, value);
            };

            // Nothing is applied when the popup opens; the change waits for the close event.
            modalPopupService.ShowModalPopup(this, confirmationViewModel);
        }

        private void OnConfirmationClosed(PopupWindowCloseEvnetArgs args, string propertyName, object value)
        {
            // A null args counts as a cancel.
            if (args?.CloseReason == CloseReasons.Ok)
            {
                monitoringDeviceService.ModifyTriggerSettings(k7dd, propertyName, value);
                // As on the direct path, a new source invalidates the old level.
                if (propertyName == nameof(K7dd.TriggerSource))
                {
                    // Mirrors the direct source setter, so both paths leave the level at 0 after a
                    // source change.
                    this.k7dd.TriggerLevel.SetValue(0);
                }
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }

            // Runs even on cancel, so controls that already showed the rejected value re-read the
            // unchanged model.
            RaisePropertyChanged(null);
        }

        public void PostExecuteOnGoHome() { }
        public void PostExecuteOnBack() { }
        public Task<bool> PreExecuteOnProgress()
        {
            // Always allows moving on; the check runs on a thread pool task and returns true.
            return Task.Run(() => true);
        }
        public void PostExecuteOnProgress() { }
    }
}
