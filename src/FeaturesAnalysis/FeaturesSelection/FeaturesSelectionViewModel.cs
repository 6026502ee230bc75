/*
 * Backs a WPF view of one abnormal condition's features analysis results, split by a score
 * threshold into selectable and unselectable lists. The constructor fixes the machine and
 * condition the instance works on. Both lists are rebuilt on each read, so selection state lives
 * on the shared result objects. Each selection change goes through the analysis service and then
 * raises SelectedItemChanged, and the uncheck command's enable check doubles as the hook that
 * re-raises list and counter notifications.
 */
using DDTool.Application.FeaturesAnalysis;
using DDTool.Application.Machine;
using DDTool.Application.Project;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using System.Collections.ObjectModel;

namespace DDTool.UI.FeaturesAnalysis.FeaturesSelection
{
    internal class FeaturesSelectionViewModel : PropertyChangeNotifier
    {
        private readonly IProjectService projectService;
        private readonly IFeaturesAnalysisService featuresAnalysisService;
        private readonly Machine machine;
        private readonly AbnormalCondition abnormalCondition;

        internal event EventHandler SelectedItemChanged;

        /// <summary>
        /// Defaults to score order; setting either sort flag to true clears the other.
        /// </summary>
        private bool isCheckedOnChangeRateSort = true;
        public bool IsCheckedOnChangeRateSort
        {
            get => isCheckedOnChangeRateSort;
            set
            {
                // Ignores a clear while the other flag is also false, so one sort mode stays on.
                if (isCheckedOnFeaturesSort == false && value == false)
                    return;

                SetProperty(ref isCheckedOnChangeRateSort, value);
                // The other flag's setter passes its own guard here because this flag is already
                // true.
                if (value == true)
                {
                    IsCheckedOnFeaturesSort = false;
                    RaisePropertyChanged(nameof(SelectableFeaturesAnalysisResults));
                    RaisePropertyChanged(nameof(UnselectableFeaturesAnalysisResults));
                }
            }
        }

        private bool isCheckedOnFeaturesSort;
        public bool IsCheckedOnFeaturesSort
        {
            get => isCheckedOnFeaturesSort;
            set
            {
                if (IsCheckedOnChangeRateSort == false && value == false)
                    return;

                SetProperty(ref isCheckedOnFeaturesSort, value);
                if (value == true)
                {
                    IsCheckedOnChangeRateSort = false;
                    RaisePropertyChanged(nameof(SelectableFeaturesAnalysisResults));
                    RaisePropertyChanged(nameof(UnselectableFeaturesAnalysisResults));
                }
            }
        }

        /// <summary>正常データの登録ボタンを有効にするかのフラグ</summary>
        public bool IsFromMachineConditionData => abnormalCondition.AbnormalDataClassification == AbnormalDataClassifications.MachineCondition;

        public ObservableCollection<FeaturesAnalysisResult> SelectableFeaturesAnalysisResults
        {
            get
            {
                // Keeps results with both normal and abnormal data and a score at or above the
                // service's standard change rate.
                var targetItems = abnormalCondition.FeaturesAnalysisResults.Items.Where(item => item.NormalData?.Any() == true && item.AbnormalData?.Any() == true && item.Score >= FeaturesAnalysisService.StandardChangeRate);
                if (!targetItems.Any())
                    return new ObservableCollection<FeaturesAnalysisResult>();

                // With features sort on, results keep their order in the condition's item list.
                if (isCheckedOnChangeRateSort)
                    return new ObservableCollection<FeaturesAnalysisResult>(targetItems.OrderByDescending(x => x.Score));
                else
                    return new ObservableCollection<FeaturesAnalysisResult>(targetItems);
            }
        }

        private DelegateCommand selectionCheckBoxClickedCommand;

        public DelegateCommand SelectionCheckBoxClickedCommand
        {
            get
            {
                if (selectionCheckBoxClickedCommand == null)
                {
                    // Created on first access and always executable.
                    selectionCheckBoxClickedCommand = new DelegateCommand(() => OnSelectionCheckBoxClicked(), () => true);
                }
                return selectionCheckBoxClickedCommand;
            }
        }

        /// <summary>
        /// Recomputed on each read, so the view only refreshes it when CanUncheck raises its
        /// change.
        /// </summary>
        public string SelectedCounterText => GetSelectedCounterText();

        public List<FeaturesAnalysisResult> UnselectableFeaturesAnalysisResults
        {
            get
            {
                // Same filter with scores below the threshold, so each result that has both data
                // sets appears in exactly one list.
                var targetItems = abnormalCondition.FeaturesAnalysisResults.Items.Where(item => item.NormalData?.Any() == true && item.AbnormalData?.Any() == true && item.Score < FeaturesAnalysisService.StandardChangeRate);
                if (!targetItems.Any())
                    return new List<FeaturesAnalysisResult>();

                if (isCheckedOnChangeRateSort)
                    return targetItems.OrderByDescending(x => x.Score).ToList();
                else
                    return targetItems.ToList();
            }
        }

        public bool IsAnySelected => SelectableFeaturesAnalysisResults?.Any(r => r.IsSelected) == true;

        private DelegateCommand uncheckAllCommand;

        public DelegateCommand UncheckAllCommand
        {
            get
            {
                if (uncheckAllCommand == null)
                {
                    uncheckAllCommand = new DelegateCommand(() => OnUncheckAllClicked(), () => CanUncheck());
                }
                return uncheckAllCommand;
            }
        }

        internal FeaturesSelectionViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId, Guid abnormalConditionId)
        {
            projectService = serviceContainer.GetItem<IProjectService>();
            featuresAnalysisService = serviceContainer.GetItem<IFeaturesAnalysisService>();

            // A missing device entry or a missing condition both end in ArgumentNullException.
            var tempMachine = projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId)?.Machine;
            var tempAbnormalCondition = tempMachine?.AbnormalConditions.GetItem(abnormalConditionId);
            if (tempMachine == null || tempAbnormalCondition == null)
                throw new ArgumentNullException();

            machine = tempMachine;
            abnormalCondition = tempAbnormalCondition;
        }

        /// <summary>「活用する」有効・無効チェックボックスにチェックを入れた時の処理。</summary>
        private void OnSelectionCheckBoxClicked()
        {
            // The service calls run before SelectedItemChanged, so listeners run after them.
            featuresAnalysisService.DiscompleteFeaturesSelection(machine, abnormalCondition.Id);
            featuresAnalysisService.DiscompleteAlarmThresholdCalculation(machine, abnormalCondition.Id);
            SelectedItemChanged?.Invoke(this, EventArgs.Empty);
        }

        private string GetSelectedCounterText()
        {
            if (SelectableFeaturesAnalysisResults == null)
            {
                return string.Empty;
            }
            else
            {
                // Each read rebuilds the list; for example, 2 of 5 selected gives "(2/5)".
                return $"({SelectableFeaturesAnalysisResults.Count(x => x.IsSelected)}/{SelectableFeaturesAnalysisResults.Count})";
            }
        }

        /// <summary>Uncheck all clicked event.</summary>
        private void OnUncheckAllClicked()
        {
            if (SelectableFeaturesAnalysisResults == null) return;

            // The collection is new, but its items are the condition's own result objects, so
            // clearing IsSelected persists.
            foreach (var item in SelectableFeaturesAnalysisResults)
            {
                item.IsSelected = false;
            }
            // Selection-change handling runs once for the whole batch.
            OnSelectionCheckBoxClicked();
        }

        /// <summary>
        /// Selected count seen at the previous CanUncheck call, starting at 0.
        /// </summary>
        private int previousSelectedCount;
        /// <summary>「すべて解除」ボタンを有効にするかチェック。</summary>
        private bool CanUncheck()
        {
            // The list is re-raised only when the count moved, for example from 2 to 3; the
            // counter text is raised on every check.
            int? currentSelectedCount = SelectableFeaturesAnalysisResults?.Count(x => x.IsSelected == true);
            if (currentSelectedCount != previousSelectedCount)
            {
                RaisePropertyChanged(nameof(SelectableFeaturesAnalysisResults));
            }
            RaisePropertyChanged(nameof(SelectedCounterText));

            previousSelectedCount = SelectableFeaturesAnalysisResults?.Count(x => x.IsSelected == true) ?? 0;

            // Always enabled; the real work of this method is the notifications above.
            return true;
        }
    }
}
