/*
 * Backs a popup for renaming a machine. The constructor seeds MachineName with the machine's
 * current name, or an empty string when the entry is not found. While the user edits,
 * ShowMachineNameAlert reports a name that is both changed and already used in the project. OK is
 * enabled by the machine service's CanChangeMachineName; it applies the name and closes.
 */
using DDTool.Application.Machine;
using DDTool.Application.Project;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;
using System;

namespace DDTool.UI.Home.List.ModalPopup
{
    internal class MachineNameChangeViewModel : PopupViewModelBase
    {
        private readonly IProjectService projectService;
        private readonly IMachineService machineService;
        private readonly Guid machineId;
        private readonly string previousMachineName;

        /// <summary>
        /// Compares against the name captured at construction, not against the stored project data.
        /// </summary>
        private bool IsModified => this.previousMachineName != this.MachineName;

        private string machineName;
        public string MachineName
        {
            get { return this.machineName; }
            set
            {
                this.SetProperty(ref this.machineName, value);
                // ShowMachineNameAlert is computed from MachineName, so the view must be told to
                // re-read it on every edit.
                this.RaisePropertyChanged(nameof(this.ShowMachineNameAlert));
            }
        }
        /// <summary>
        /// Both conditions must hold. Leaving the name at its original "Press1" finds a same-named
        /// machine, namely itself, but IsModified is false, so no alert shows.
        /// </summary>
        public bool ShowMachineNameAlert => this.projectService.Project.MachineAndMonitoringDevices.ExistsSameNameMachine(this.MachineName) && this.IsModified;

        private DelegateCommand cancelCommand;
        public DelegateCommand CancelCommand => this.cancelCommand ??= new DelegateCommand(() => this.OnCancelClicked(), () => true);

        private DelegateCommand okCommand;
        public DelegateCommand OkCommand => this.okCommand ??= new DelegateCommand(() => this.OnOkClicked(), () => this.machineService.CanChangeMachineName(this.machineId, this.MachineName));

        internal MachineNameChangeViewModel(SharedInstanceContainer serviceContainer, Guid machineId)
        {
            this.projectService = serviceContainer.GetItem<IProjectService>()!;
            this.machineService = serviceContainer.GetItem<IMachineService>()!;
            this.machineId = machineId;
            // The ?. guards only a missing entry; a found entry's Machine is read without a null
            // check.
            this.previousMachineName = this.projectService.Project.MachineAndMonitoringDevices.GetItem(machineId)?.Machine.Name ?? "";
            // Assigning the field bypasses the setter, so no change notifications are raised
            // during construction.
            this.machineName = this.previousMachineName;
        }

        private void OnCancelClicked()
        {
            this.RaiseCloseRequest();
        }

        private void OnOkClicked()
        {
            // The rename is applied before the close request is raised.
            this.machineService.ChangeMachineName(this.machineId, this.MachineName);
            this.RaiseCloseRequest();
        }
    }
}
