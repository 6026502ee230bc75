/*
 * Backs a popup that reads log data from a K7tm monitoring device and exports it to a file. The
 * constructor resolves services from the shared container and looks up the project entry for the
 * given machine id. It keeps that entry's K7tm device and a CommunicationViewModel built for it.
 * Read closes the popup first and then starts the work on a thread-pool task. That work hands
 * CommunicationViewModel.ShowCommunicatingWith both the device read delegate and ExportLogData.
 * Cancel only closes the popup.
 */
using DDTool.Application.DataFile;
using DDTool.Application.Logging;
using DDTool.Application.Project;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice.K7TM;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Communication;
using System;
using System.IO;
using System.Threading.Tasks;

namespace DDTool.UI.Home.List.ModalPopup
{
    internal class K7tmReadLogDataViewModel : PopupViewModelBase
    {
        private readonly IProjectService projectService;
        private readonly ILoggingService loggingService;
        private readonly IK7tmCommunicationService k7tmCommunicationService;

        private readonly IDataFileService dataFileService;

        private readonly CommunicationViewModel communicationViewModel;
        private readonly K7tm k7tm;

        private DelegateCommand readCommand;
        public DelegateCommand ReadCommand => this.readCommand ??= new DelegateCommand(() => this.OnReadClicked(), () => true);

        private DelegateCommand cancelCommand;
        public DelegateCommand CancelCommand => this.cancelCommand ??= new DelegateCommand(() => this.OnCancelClicked(), () => true);

        internal K7tmReadLogDataViewModel(SharedInstanceContainer serviceContainer, Guid machineId)
        {
            this.projectService = serviceContainer.GetItem<IProjectService>()!;
            this.loggingService = serviceContainer.GetItem<ILoggingService>()!;
            this.k7tmCommunicationService = serviceContainer.GetItem<IK7tmCommunicationService>()!;

            this.dataFileService = serviceContainer.GetItem<IDataFileService>()!;

            var machineAndMonitoringDevice = this.projectService.Project.MachineAndMonitoringDevices.GetItem(machineId);
            // Throws when the entry is missing, when either its machine or its device is null, or
            // when the device is not a K7tm. The pattern also binds the typed k7tm used below.
            if (machineAndMonitoringDevice is not { Machine: not null, MonitoringDevice: not null } ||
                machineAndMonitoringDevice.MonitoringDevice is not K7tm k7tm)
                throw new ArgumentNullException();

            this.communicationViewModel = new CommunicationViewModel(serviceContainer, machineAndMonitoringDevice.MonitoringDevice);
            this.k7tm = k7tm;
        }

        private void OnReadClicked()
        {
            // The popup is asked to close before the read starts, so the dialog does not stay open
            // during communication. Task.Run keeps the read off the calling UI thread.
            this.RaiseCloseRequest();

            Task.Run(this.ExecuteProcess);
        }

        private void OnCancelClicked()
        {
            this.RaiseCloseRequest(CloseReasons.Cancel);
        }

        /// <summary>
        /// This is async void, so nothing awaits it. Any exception from the communication or export
        /// is caught here and discarded.
        /// </summary>
        private async void ExecuteProcess()
        {
            try
            {
                await this.communicationViewModel.ShowCommunicatingWith(async (cancelId) =>
                        await this.k7tmCommunicationService.ReadLog(this.k7tm.IpAddress, (byte)this.k7tm.SlaveAddress!.Value, this.k7tm, cancelId),
                    this.ExportLogData);
            }
            catch (Exception)
            { }
        }

        private void ExportLogData()
        {
            // A null location skips the export silently.
            var folderPath = this.loggingService.GetLoggingDataLocation(this.k7tm);
            if (folderPath == null) return;

            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            // A null path means no file was produced, so Explorer is not opened.
            var filePath = this.dataFileService.ExportK7tmLogDataFile(folderPath, this.k7tm.ChannelParameters);
            if (filePath != null)
            {
                this.dataFileService.OpenFileOnWindowsExplorer(filePath, true);
            }
        }
    }

}
