/*
 * Backs the threshold calculation view for one abnormal condition of one machine, both looked up
 * by id through the project service when constructed. It reads and writes the alarm timing stored
 * on that condition's analysis results, and it lists the results that are marked selected.
 * Changing the timing, resetting it to the default or running the alarm count up/down command all
 * end in OnAlarmLevelChanged. That method marks a completed threshold calculation as incomplete
 * through the features analysis service and raises AlarmLevelChanged only on that transition.
 */
using DDTool.Application.FeaturesAnalysis;
using DDTool.Application.Machine;
using DDTool.Application.Project;
using DDTool.Domain.MonitoringDevice;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace DDTool.UI.FeaturesAnalysis.ThresholdCalculation
{
    internal class ThresholdCalculationViewModel : PropertyChangeNotifier
    {
        /// <summary>
        /// アラーム設定変更通知
        /// </summary>
        internal event EventHandler AlarmLevelChanged;

        private DelegateCommand setDefaultClickedCommand = null;

        private DelegateCommand alarmCountUpDownExecutedCommand = null;


        private readonly IProjectService projectService = null;
        private readonly IFeaturesAnalysisService featuresAnalysisService = null;

        private readonly Machine machine = null;
        private readonly AbnormalCondition abnormalCondition = null;
        /// <summary>
        /// アラーム発報条件
        /// </summary>
        public AlarmTimings SelectedAlarmTiming
        {
            get { return this.abnormalCondition.FeaturesAnalysisResults.AlarmTiming; }
            set
            {
                // An equal value returns here, so no notifications are raised and no completion
                // reset happens.
                if (this.abnormalCondition.FeaturesAnalysisResults.AlarmTiming == value) { return; }
                this.abnormalCondition.FeaturesAnalysisResults.AlarmTiming = value;
                this.RaisePropertyChanged(nameof(SelectedAlarmTiming));
                // Also refreshes the selected-results list, which is rebuilt on each read.
                this.RaisePropertyChanged(nameof(FeaturesAnalysisResults));

                this.OnAlarmLevelChanged();
            }
        }
        public DelegateCommand SetDefaultClickedCommand
        {
            get
            {
                if (this.setDefaultClickedCommand == null)
                {
                    this.setDefaultClickedCommand = new DelegateCommand(() => { this.OnSetDefaultClicked(); }, () => { return true; });
                }
                return this.setDefaultClickedCommand;
            }
        }
        public ObservableCollection<FeaturesAnalysisResult> FeaturesAnalysisResults
        {
            // Builds a new collection on every read from the items with IsSelected set. It is a
            // snapshot, so later changes show only after a PropertyChanged for this property.
            get { return new ObservableCollection<FeaturesAnalysisResult>(this.abnormalCondition.FeaturesAnalysisResults.Items.Where(item => item.IsSelected)); }
        }
        /// <summary>
        /// 異常データの種類
        /// </summary>
        public bool IsFromMachineConditionData
        {
            get { return this.abnormalCondition.AbnormalDataClassification == AbnormalDataClassifications.MachineCondition; }
        }
        public bool IsFromApplicationSettingFile
        {
            get { return this.abnormalCondition.AbnormalDataClassification == AbnormalDataClassifications.ApplicationSetting; }
        }

        public DelegateCommand AlarmCountUpDownExecutedCommand
        {
            get
            {
                if (this.alarmCountUpDownExecutedCommand == null)
                {
                    // Changes no value itself; it only runs OnAlarmLevelChanged.
                    this.alarmCountUpDownExecutedCommand = new DelegateCommand(() => { this.OnAlarmLevelChanged(); }, () => { return true; });
                }
                return this.alarmCountUpDownExecutedCommand;
            }
        }

        internal ThresholdCalculationViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId, Guid abnormalConditionId)
        {
            this.projectService = serviceContainer.GetItem<IProjectService>();
            this.featuresAnalysisService = serviceContainer.GetItem<IFeaturesAnalysisService>();

            // machine is null when no entry has that id or the entry has no machine, and the
            // null-conditional chain carries that on to abnormalCondition.
            var machine = this.projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId)?.Machine;
            var abnormalCondition = machine?.AbnormalConditions.GetItem(abnormalConditionId);
            if (machine == null || abnormalCondition == null)
            {
                // If either lookup fails, construction stops, so all other members use machine and
                // abnormalCondition without null checks.
                throw new ArgumentNullException();
            }

            this.machine = machine;
            this.abnormalCondition = abnormalCondition;
        }

        /// <summary>
        /// デフォルト値をクリック
        /// </summary>
        private void OnSetDefaultClicked()
        {
            // Stepping away from FiveTimesAnalysisData first means the next assignment changes the
            // value even when the default is FiveTimesAnalysisData. The setter therefore raises
            // its notifications and runs OnAlarmLevelChanged.
            if (this.SelectedAlarmTiming == AlarmTimings.FiveTimesAnalysisData)
            { this.SelectedAlarmTiming = AlarmTimings.TwoTimesAnalysisData; }
            this.SelectedAlarmTiming = FeaturesAnalysisService.AlarmTiming;

            // Also called directly, for the case where the timing already equals the default and
            // the setter returned early.
            this.OnAlarmLevelChanged();
        }

        private void OnAlarmLevelChanged()
        {
            // 閾値算出完了から未完了に変更。
            if (this.abnormalCondition.FeaturesAnalysisResults.IsAlarmThresholdCalculationCompleted)
            {
                // Only a completed calculation is reset, so the event is not raised while the
                // calculation is already incomplete.
                this.featuresAnalysisService.DiscompleteAlarmThresholdCalculation(this.machine, this.abnormalCondition.Id);

                // 閾値算出完了から未完了に変更した時のみ通知する。
                this.AlarmLevelChanged?.Invoke(this, EventArgs.Empty);
            }
        }

    }


}
