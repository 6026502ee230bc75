/*
 * Backs a data registration screen for one machine and one abnormal condition. It shows the
 * registered normal and abnormal data file names, and offers commands to read data from a K7DD
 * monitoring device, import data from a file, delete it, open its folder, or clear the max/min
 * values stored in the device. The constructor looks up the machine, abnormal condition and
 * monitoring device in the project by two ids, and throws if any is missing. An action that would
 * change registered data first asks the features analysis service whether confirmation is needed.
 * If it is, a popup is shown, and its close handler calls the same action again with isConfirmed
 * set. The abnormal data classification decides which service handles abnormal data: machine
 * condition data, channel max/min values or an application setting file.
 */
using DDTool.Application.DataFile;
using DDTool.Application.FeaturesAnalysis;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Application.MachineConditionData;
using DDTool.Application.Project;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.Dialog;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Communication;
using DDTool.UI.FeaturesAnalysis.ModalPopup;

namespace DDTool.UI.FeaturesAnalysis.DataRegistration;

/// <summary>
/// Most actions end by raising a change notification with a null property name, which tells WPF
/// bindings to re-read every property at once.
/// </summary>
internal class DataRegistrationViewModel : PropertyChangeNotifier
{
    /// <summary>
    /// Stored from the constructor argument, which also supplies each service below and the
    /// CommunicationViewModel.
    /// </summary>
    private readonly SharedInstanceContainer serviceContainer;

    private readonly IModalPopupService modalPopupService;
    private readonly IProjectService projectService;
    private readonly IMachineConditionDataService machineConditionDataService;
    private readonly IFeaturesAnalysisService featuresAnalysisService;
    private readonly IK7ddCommunicationService k7ddCommunicationService;
    private readonly IDataFileService dataFileService;

    /// <summary>
    /// Key used with the machine condition data service to locate, register and unregister this
    /// machine's data.
    /// </summary>
    private readonly Guid machineAndDeviceId;
    /// <summary>
    /// Identifies the abnormal condition within the machine, and is passed to the confirmation
    /// checks and to abnormal data registration.
    /// </summary>
    private readonly Guid abnormalConditionId;

    /// <summary>
    /// Looked up once in the constructor by the two ids, and never null once construction succeeds.
    /// </summary>
    private readonly Application.Machine.Machine machine;
    private readonly Application.Machine.AbnormalCondition abnormalCondition;
    private readonly IMonitoringDevice monitoringDevice;

    /// <summary>
    /// Runs device communication together with its progress display, and is created in the
    /// constructor for the device that was looked up.
    /// </summary>
    private readonly CommunicationViewModel communicationViewModel;

    /// <summary>
    /// Computed again on every read, so it reflects whether the file exists on disk at that moment.
    /// </summary>
    public string NormalDataFileName
    {
        get
        {
            return GetNormalDataFileName();
        }
    }

    private DelegateCommand? openNormalFileLocationClickedCommand;
    public DelegateCommand OpenNormalFileLocationClickedCommand
    {
        get
        {
            // Created on first access and reused after that, and enabled only while the normal
            // data file exists.
            this.openNormalFileLocationClickedCommand ??= new DelegateCommand(() =>
                this.OnOpenFileLocationClicked(true),
                () => this.CanOpenFileLocation(true));
            return this.openNormalFileLocationClickedCommand;
        }
    }

    private DelegateCommand? deleteNormalDataClickedCommand;
    public DelegateCommand DeleteNormalDataClickedCommand
    {
        get
        {
            // Shares the open-location check, so deleting is enabled only while the normal data
            // file exists on disk.
            this.deleteNormalDataClickedCommand ??= new DelegateCommand(() =>
                this.OnDeleteDataClicked(true),
                () => this.CanOpenFileLocation(true));
            return this.deleteNormalDataClickedCommand;
        }
    }

    private DelegateCommand? getNormalDataFromDeviceClickedCommand;
    public DelegateCommand GetNormalDataFromDeviceClickedCommand
    {
        get
        {
            // Disabled while any K7DD communication is in progress; the constructor's event
            // handler refreshes the bindings when that flag changes.
            this.getNormalDataFromDeviceClickedCommand ??= new DelegateCommand(() =>
                this.OnGetDataFromDeviceClicked(true),
                () => !this.k7ddCommunicationService.IsInCommunicationProcess);
            return this.getNormalDataFromDeviceClickedCommand;
        }
    }

    private DelegateCommand? getNormalDateFromFileClickedCommand;
    public DelegateCommand GetNormalDateFromFileClickedCommand
    {
        get
        {
            // Always enabled.
            this.getNormalDateFromFileClickedCommand ??= new DelegateCommand(() =>
                this.OnGetDataFromFileClicked(true),
                () => true);
            return this.getNormalDateFromFileClickedCommand;
        }
    }

    /// <summary>
    /// Set once from the constructor argument.
    /// </summary>
    public bool IsOnlyMachineConditionData { get; }

    public AbnormalDataClassifications SelectedAbnormalDataClassification
    {
        get
        {
            // 機械状態データのみを扱う場合は登録種別を機械状態データに固定する。
            if (this.IsOnlyMachineConditionData)
            {
                return AbnormalDataClassifications.MachineCondition;
            }

            return this.abnormalCondition.AbnormalDataClassification;
        }
        // Compares with the stored classification, not the getter result, so when
        // IsOnlyMachineConditionData is set, a value equal to the stored one is ignored even
        // though the getter shows MachineCondition.
        set
        {
            // 変更がなかった場合は何もしない。
            if (this.abnormalCondition.AbnormalDataClassification == value)
            {
                // Raised even without a change, so that a bound selector re-reads the current
                // value.
                this.RaisePropertyChanged(nameof(this.SelectedAbnormalDataClassification));
                return;
            }

            // データ変更の確認が必要な場合は警告を表示する。
            if (this.featuresAnalysisService.NeedDataChangeConfirmation(this.machine, this.abnormalConditionId, false))
            {
                // The new value is not stored here; only the popup's close handler applies it,
                // after a close that is not cancelled.
                this.ShowClassificationChangeConfirmation(value);
            }
            else
            {
                // Stored first, so that the analysis started next uses the new classification.
                this.abnormalCondition.AbnormalDataClassification = value;
                this.OnSelectedAbnormalDataClassificationChanged();
            }

            // Makes the bound control re-read the stored classification, which the popup branch
            // has not changed at this point.
            this.RaisePropertyChanged(nameof(this.SelectedAbnormalDataClassification));
        }
    }

    private DelegateCommand? initializeValuesInDeviceClickedCommand;
    public DelegateCommand InitializeValuesInDeviceClickedCommand
    {
        get
        {
            // Clears the max/min values held in the device, and is disabled while communication is
            // in progress.
            this.initializeValuesInDeviceClickedCommand ??= new DelegateCommand(() =>
                this.OnInitializeValuesInDeviceClicked(),
                () => !this.k7ddCommunicationService.IsInCommunicationProcess);
            return this.initializeValuesInDeviceClickedCommand;
        }
    }

    /// <summary>
    /// Depends on the selected classification, so it can change when the classification changes
    /// even if no file is touched.
    /// </summary>
    public string AbnormalDataFileName
    {
        get
        {
            return GetAbnormalDataFileName();
        }
    }

    private DelegateCommand? openAbnormalFileLocationClickedCommand;
    public DelegateCommand OpenAbnormalFileLocationClickedCommand
    {
        get
        {
            // Enabled only while the file for the current abnormal classification exists; a
            // classification with no match yields an empty path, for which File.Exists is false.
            this.openAbnormalFileLocationClickedCommand ??= new DelegateCommand(() =>
                this.OnOpenFileLocationClicked(false),
                () => this.CanOpenFileLocation(false));
            return this.openAbnormalFileLocationClickedCommand;
        }
    }

    private DelegateCommand? deleteAbnormalDataClickedCommand;
    public DelegateCommand DeleteAbnormalDataClickedCommand
    {
        get
        {
            // Enabled under the same file existence check as opening the abnormal file location.
            this.deleteAbnormalDataClickedCommand ??= new DelegateCommand(() =>
                this.OnDeleteDataClicked(false),
                () => this.CanOpenFileLocation(false));
            return this.deleteAbnormalDataClickedCommand;
        }
    }

    private DelegateCommand? getAbnormalDataFromDeviceClickedCommand;
    public DelegateCommand GetAbnormalDataFromDeviceClickedCommand
    {
        get
        {
            // What is read from the device is decided by the classification at the time the
            // command runs.
            this.getAbnormalDataFromDeviceClickedCommand ??= new DelegateCommand(() =>
                this.OnGetDataFromDeviceClicked(false),
                () => !this.k7ddCommunicationService.IsInCommunicationProcess);
            return this.getAbnormalDataFromDeviceClickedCommand;
        }
    }

    private DelegateCommand? getAbnormalDateFromFileClickedCommand;
    public DelegateCommand GetAbnormalDateFromFileClickedCommand
    {
        get
        {
            // Always enabled, but for the ChannelValue classification the file import registers
            // nothing.
            this.getAbnormalDateFromFileClickedCommand ??= new DelegateCommand(() =>
                this.OnGetDataFromFileClicked(false),
                () => true);
            return this.getAbnormalDateFromFileClickedCommand;
        }
    }

    /// <summary>
    /// ビューモデルのインスタンスを初期化する。
    /// </summary>
    /// <param name="serviceContainer">サービスを取得するためのクラス。</param>
    internal DataRegistrationViewModel(
        SharedInstanceContainer serviceContainer,
        Guid machineAndDeviceId,
        Guid abnormalConditionId,
        bool isOnlyMachineConditionData)
    {
        this.serviceContainer = serviceContainer;

        this.modalPopupService = serviceContainer.GetItem<IModalPopupService>();
        this.projectService = serviceContainer.GetItem<IProjectService>();
        this.machineConditionDataService = serviceContainer.GetItem<IMachineConditionDataService>();
        this.featuresAnalysisService = serviceContainer.GetItem<IFeaturesAnalysisService>();
        this.k7ddCommunicationService = serviceContainer.GetItem<IK7ddCommunicationService>();
        // A null property name makes bound views re-read all values whenever the communication
        // flag changes.
        this.k7ddCommunicationService.OnIsInCommunicationProcessChenged += (s, e) => this.RaisePropertyChanged(null);
        this.dataFileService = serviceContainer.GetItem<IDataFileService>();

        this.machineAndDeviceId = machineAndDeviceId;
        this.abnormalConditionId = abnormalConditionId;
        // A missing link anywhere in the chain from the machine-and-device id to the machine, the
        // abnormal condition and the device leaves a null here.
        MachineAndMonitoringDevice? machineAndDevice = this.projectService.Project.MachineAndMonitoringDevices.GetItem(this.machineAndDeviceId);
        Application.Machine.Machine? machine = machineAndDevice?.Machine;
        Application.Machine.AbnormalCondition? abnormalCondition = machine?.AbnormalConditions.GetItem(abnormalConditionId);
        IMonitoringDevice? device = machineAndDevice?.MonitoringDevice;

        if (machine == null || abnormalCondition == null || device == null)
        {
            // Thrown when the id pair does not resolve, so the fields below are never null.
            throw new InvalidOperationException();
        }

        this.machine = machine;
        this.abnormalCondition = abnormalCondition;
        this.monitoringDevice = device;

        // Built only after the device is known, because it is created for that device.
        this.communicationViewModel = new CommunicationViewModel(serviceContainer, this.monitoringDevice);
        this.IsOnlyMachineConditionData = isOnlyMachineConditionData;
    }

    /// <summary>
    /// Returns an empty string unless normal data is registered on the machine and its file exists;
    /// for example, a registered entry whose file has been removed gives an empty name.
    /// </summary>
    private string GetNormalDataFileName()
    {
        if (this.machine.NormalMachineConditionData != null)
        {
            string normalFilePath
                = this.machineConditionDataService.GetNormalMachineConditionDataPath(this.machineAndDeviceId);
            if (File.Exists(normalFilePath))
            {
                return Path.GetFileName(normalFilePath);
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Chooses the path source by the classification the getter reports, so when
    /// IsOnlyMachineConditionData is set, only machine condition data is considered.
    /// </summary>
    private string GetAbnormalDataFileName()
    {
        // Stays empty when the classification's data is absent, and File.Exists returns false for
        // an empty path.
        string abnormalFilePath = string.Empty;
        if (this.SelectedAbnormalDataClassification == AbnormalDataClassifications.MachineCondition)
        {
            if (this.abnormalCondition.Data != null)
            {
                abnormalFilePath
                    = this.machineConditionDataService.GetAbnormalMachineConditionDataPath(
                        this.machineAndDeviceId,
                        this.abnormalConditionId);
            }
        }
        else if (this.SelectedAbnormalDataClassification == AbnormalDataClassifications.ChannelValue)
        {
            // Both the min and max lists must be present and non-empty; if only one of them has
            // values, no name is shown.
            if (this.abnormalCondition.MinValues != null
                && this.abnormalCondition.MinValues.Any()
                && this.abnormalCondition.MaxValues != null
                && this.abnormalCondition.MaxValues.Any())
            {
                abnormalFilePath = this.featuresAnalysisService.GetFilePathOfValuesMemorizedInMonitoringDevice(this.abnormalCondition);
            }
        }
        else if (this.SelectedAbnormalDataClassification == AbnormalDataClassifications.ApplicationSetting)
        {
            if (this.abnormalCondition.ApplicationSettingFileData != null)
            {
                abnormalFilePath = this.featuresAnalysisService.GetApplicationSettingFilePath(this.abnormalCondition);
            }
        }

        if (File.Exists(abnormalFilePath))
        {
            return Path.GetFileName(abnormalFilePath);
        }

        return string.Empty;
    }


    /// <summary>
    /// データ削除ボタンが押された際の処理を行う。
    /// </summary>
    /// <param name="forNormalData">
    /// 正常データを削除する場合はtrue、異常データを削除する場合はfalse
    /// </param>
    /// <param name="isConfirmed">
    /// データ変更の警告表示が行われている場合はtrue、最初から上書きできる場合はfalse。
    /// </param>
    private void OnDeleteDataClicked(bool forNormalData, bool isConfirmed = false)
    {
        // 正常データ、もしくは異常データ、かつデータがある場合はデータ変更の警告を表示する。
        if (forNormalData || this.IsOnlyMachineConditionData == false || this.abnormalCondition.AbnormalDataClassification == AbnormalDataClassifications.MachineCondition)
        {
            // isConfirmed is true only when this method is re-entered from the popup close
            // handler, which skips asking again.
            if (isConfirmed == false && this.featuresAnalysisService.NeedDataChangeConfirmation(this.machine, this.abnormalConditionId, forNormalData))
            {
                // 警告用のポップアップを表示し、その結果で処理を続けるかどうか決める。
                this.ShowDataChangeConfirmation(forNormalData, true, true);
                // Nothing is deleted yet; a close that is not cancelled calls this method again
                // with isConfirmed set.
                return;
            }
        }

        // For example, deleting abnormal data under the ChannelValue classification clears the
        // values kept for the abnormal condition instead of unregistering machine condition data.
        if (forNormalData)
        {
            this.machineConditionDataService.UnregisterNormalData(this.machineAndDeviceId);
        }
        else if (this.SelectedAbnormalDataClassification == AbnormalDataClassifications.MachineCondition)
        {
            this.machineConditionDataService.UnregisterAbnormalData(this.machineAndDeviceId, this.abnormalConditionId);
        }
        else if (this.SelectedAbnormalDataClassification == AbnormalDataClassifications.ChannelValue)
        {
            this.featuresAnalysisService.ClearValuesMemorizedInMonitoringDevice(this.abnormalCondition);
        }
        else if (this.SelectedAbnormalDataClassification == AbnormalDataClassifications.ApplicationSetting)
        {
            this.featuresAnalysisService.DeleteApplicationSettingFile(this.abnormalCondition);
        }

        // Refreshes the file names and command states after the deletion.
        this.RaisePropertyChanged(null);
    }

    /// <summary>
    /// Each call creates a new popup view model whose close handler captures the flags, so the
    /// action resumes with the same normal/abnormal choice and the same source.
    /// </summary>
    private void ShowDataChangeConfirmation(bool forNormalData, bool forDelete = false, bool fromDevice = true)
    {
        DataChangeConfirmationViewModel popupVm = new();
        popupVm.CloseRequested += (s, e) => this.OnDataChangeConfirmationClosed(e, forNormalData, forDelete, fromDevice);
        this.modalPopupService.ShowModalPopup(this, popupVm);
    }

    private void OnDataChangeConfirmationClosed(
        PopupWindowCloseEvnetArgs args,
        bool forNormalData,
        bool forDelete,
        bool fromDevice = true)
    {
        // A null argument counts as confirmation; only an explicit cancel stops the action.
        if (args != null && args.CloseReason == CloseReasons.Cancel)
        {
            return;
        }

        // forDelete takes precedence over fromDevice, and the call passes isConfirmed as true so
        // the popup is not shown again.
        if (forDelete)
        {
            this.OnDeleteDataClicked(forNormalData, true);
        }
        else if (fromDevice)
        {
            this.OnGetDataFromDeviceClicked(forNormalData, true);
        }
        else
        {
            this.OnGetDataFromFileClicked(forNormalData, true);
        }

        this.RaisePropertyChanged(null);
    }

    /// <summary>
    /// デバイスからデータ取得ボタンが押された際の処理を行う。
    /// </summary>
    /// <param name="forNormalData">
    /// 正常データを処理する場合はtrue、異常データを処理する場合はfalse
    /// </param>
    /// <param name="isConfirmed">
    /// データ登録の警告表示が行われている場合はtrue、最初から上書きできる場合はfalse。
    /// </param>
    private void OnGetDataFromDeviceClicked(bool forNormalData, bool isConfirmed = false)
    {
        // 正常データ、もしくは異常データかつデータ登録してある場合は警告を表示する。
        if (forNormalData || this.IsOnlyMachineConditionData == false || this.abnormalCondition.AbnormalDataClassification == AbnormalDataClassifications.MachineCondition)
        {
            // When confirmation is needed, the popup is shown and the device is read only after it
            // closes without cancelling.
            if (isConfirmed == false && this.featuresAnalysisService.NeedDataChangeConfirmation(this.machine, this.abnormalConditionId, forNormalData))
            {
                // 警告用のポップアップを表示し、その結果で処理を続けるかどうか決める。
                this.ShowDataChangeConfirmation(forNormalData, false, true);
                return;
            }
        }

        // The application setting classification has no device read.
        if (forNormalData)
        {
            // Normal data is always machine condition data, whatever the selected classification.
            this.GetMachineConditionData(forNormalData);
        }
        else if (this.SelectedAbnormalDataClassification == AbnormalDataClassifications.MachineCondition)
        {
            this.GetMachineConditionData(forNormalData);
        }
        else if (this.SelectedAbnormalDataClassification == AbnormalDataClassifications.ChannelValue)
        {
            this.GetValuesMemorizedInMonitoringDevice();
        }

        // GetMachineConditionData and GetValuesMemorizedInMonitoringDevice are async void, so this
        // refresh may run before the read finishes; each of them refreshes again when it is done.
        this.RaisePropertyChanged(null);
    }

    /// <summary>
    /// Reads the features log channels chosen from the K7dd wiring method; devices that are not
    /// K7dd are skipped.
    /// </summary>
    private async void GetMachineConditionData(bool forNormalData)
    {
        if (this.monitoringDevice is not K7dd k7dd)
        {
            return;
        }

        (List<List<short>>? data, DateTime? getDate)
            = await this.communicationViewModel.GetMachineConditionData(
                K7ddFeaturesIndex.GetFeaturesChannelIndexes(k7dd.WiringMethod),
                LogTypes.Features);
        // If either the data or the date is null, the registered data is left untouched.
        if (data == null || getDate == null)
        {
            return;
        }

        if (forNormalData)
        {
            // The previous normal data is unregistered first, and then the new data is registered
            // with the time it was read.
            this.machineConditionDataService.UnregisterNormalData(this.machineAndDeviceId);
            this.machineConditionDataService.RegisterNormalData(this.machineAndDeviceId, data, (DateTime)getDate);
        }
        else
        {
            this.machineConditionDataService.UnregisterAbnormalData(this.machineAndDeviceId, this.abnormalConditionId);
            this.machineConditionDataService.RegisterAbnormalData(this.machineAndDeviceId, this.abnormalConditionId, data, (DateTime)getDate);
        }

        // Needed because the caller's refresh may already have run by the time the awaited read
        // returns.
        this.RaisePropertyChanged(null);
    }

    private async void GetValuesMemorizedInMonitoringDevice()
    {
        if (this.monitoringDevice is not K7dd k7dd)
        {
            return;
        }

        // ShowCommunicatingWith supplies the cancel id that is passed on to the device read.
        CommunicationResults<(List<double> minValues, List<double> maxValues)>? results = await this.communicationViewModel.ShowCommunicatingWith(
            async (cancelId) =>
            {
                return await this.k7ddCommunicationService.ReadMaxMinValues(this.monitoringDevice.IpAddress, (byte)k7dd.SlaveAddress.Value, k7dd, cancelId);
            },
            null,
            true,
            true);

        // Values are registered only when the read reported no error and both lists are non-empty.
        if (results.IsAnyErrorOccured == false
            && results.Option.maxValues is not null && results.Option.maxValues.Any()
            && results.Option.minValues is not null && results.Option.minValues.Any())
        {
            // The service takes the max list before the min list, which is the reverse of the
            // tuple order.
            this.featuresAnalysisService.RegisterValuesMemorizedInMonitoringDevice(this.abnormalCondition, results.Option.maxValues, results.Option.minValues);
        }

        this.RaisePropertyChanged(null);
    }

    /// <summary>
    /// ファイルからデータ取得ボタンが押された際の処理を行う。
    /// </summary>
    /// <param name="forNormalData">
    /// 正常データを処理する場合はtrue、異常データを処理する場合はfalse
    /// </param>
    /// <param name="isConfirmed">
    /// データ登録の警告表示が行われている場合はtrue、最初から上書きできる場合はfalse。
    /// </param>
    private void OnGetDataFromFileClicked(bool forNormalData, bool isConfirmed = false)
    {
        // 正常データ、もしくは異常データかつデータ登録してある場合は警告を表示する。
        if (forNormalData || this.IsOnlyMachineConditionData == false || this.abnormalCondition.AbnormalDataClassification == AbnormalDataClassifications.MachineCondition)
        {
            if (isConfirmed == false && this.featuresAnalysisService.NeedDataChangeConfirmation(this.machine, this.abnormalConditionId, forNormalData))
            {
                // 警告用のポップアップを表示し、その結果で処理を続けるかどうか決める。
                this.ShowDataChangeConfirmation(forNormalData, false, false);
                return;
            }
        }

        // ファイル選択ダイアログを表示し、ファイルのパスを取得する。
        string filePath = CommonDialog.OpenFeaturesFileDialog();

        // An empty path means no file was chosen, and nothing changes.
        if (string.IsNullOrEmpty(filePath))
        {
            return;
        }

        // ファイルのパスからデータを取得し、登録する。
        try
        {
            // For ChannelValue abnormal data no branch matches, so the chosen file is not used.
            if (forNormalData)
            {
                // Registering replaces the data only once the file has been read, so a file that
                // cannot be read leaves the registered data as it was.
                this.machineConditionDataService.RegisterNormalDataFromFile(this.machineAndDeviceId, filePath);
            }
            else if (this.SelectedAbnormalDataClassification == AbnormalDataClassifications.MachineCondition)
            {
                this.machineConditionDataService.RegisterAbnormalDataFromFile(this.machineAndDeviceId, this.abnormalConditionId, filePath);
            }
            else if (this.SelectedAbnormalDataClassification == AbnormalDataClassifications.ApplicationSetting)
            {
                this.featuresAnalysisService.RegisterApplicationSettingFile(this.abnormalCondition, filePath);
            }
        }
        catch (Exception)
        {
        }

        // Runs whether registration succeeded or threw, because exceptions from registration end
        // in the catch above.
        this.RaisePropertyChanged(null);
    }

    /// <summary>
    /// Uses the same popup as data change confirmation, but closing it applies the pending
    /// classification instead of a data action.
    /// </summary>
    private void ShowClassificationChangeConfirmation(AbnormalDataClassifications abnormalDataClassification)
    {
        DataChangeConfirmationViewModel popupVm = new();
        popupVm.CloseRequested += (s, e) => this.OnClassificationChangeConfirmationClosed(e, abnormalDataClassification);
        this.modalPopupService.ShowModalPopup(this, popupVm);
    }

    private void OnClassificationChangeConfirmationClosed(
        PopupWindowCloseEvnetArgs args,
        AbnormalDataClassifications abnormalDataClassification)
    {
        if (args != null && args.CloseReason == CloseReasons.Cancel)
        {
            // On cancel, the selector is told to re-read, which brings the displayed
            // classification back to the stored one.
            this.RaisePropertyChanged(nameof(this.SelectedAbnormalDataClassification));
            return;
        }

        this.abnormalCondition.AbnormalDataClassification = abnormalDataClassification;
        this.OnSelectedAbnormalDataClassificationChanged();
    }

    private void OnSelectedAbnormalDataClassificationChanged()
    {
        // Manual analysis runs only when the normal file name is non-empty, that is, when normal
        // data is registered and its file exists.
        if (this.NormalDataFileName == string.Empty)
        {
            this.RaisePropertyChanged(null);
            return;
        }

        this.featuresAnalysisService.AnalyzeManually(this.abnormalCondition);
        this.RaisePropertyChanged(null);
    }

    /// <summary>
    /// Clears the max/min values held in a K7dd device; other devices are skipped.
    /// </summary>
    private async void OnInitializeValuesInDeviceClicked()
    {
        if (this.monitoringDevice is not K7dd k7dd)
        {
            return;
        }

        // The communication result is discarded, and the bindings are refreshed whether or not it
        // succeeded.
        _ = await this.communicationViewModel.ShowCommunicatingWith(
            async (cancelId) =>
            {
                return await this.k7ddCommunicationService.ClearMaxMinValues(this.monitoringDevice.IpAddress, (byte)k7dd.SlaveAddress.Value, cancelId);
            },
            null,
            true,
            false);

        this.RaisePropertyChanged(null);
    }

    private void OnOpenFileLocationClicked(bool forNormalData)
    {
        // Opens the path chosen by GetDataFilePath, which the command's enabled check has already
        // tested for existence.
        this.dataFileService.OpenFileOnWindowsExplorer(this.GetDataFilePath(forNormalData), true);
    }

    /// <summary>
    /// Used as the commands' enabled check, so each re-query also raises both file name properties,
    /// keeping the names on screen in step with the files on disk.
    /// </summary>
    private bool CanOpenFileLocation(bool forNormalData)
    {
        this.RaisePropertyChanged(nameof(this.NormalDataFileName));
        this.RaisePropertyChanged(nameof(this.AbnormalDataFileName));
        return File.Exists(this.GetDataFilePath(forNormalData));
    }

    /// <summary>
    /// Follows the same classification branches as the file name getters, but returns the full path
    /// without checking for registered data or file existence; a classification with no match
    /// yields an empty string.
    /// </summary>
    private string GetDataFilePath(bool forNormalData)
    {
        string filePath = string.Empty;
        if (forNormalData)
        {
            filePath = this.machineConditionDataService.GetNormalMachineConditionDataPath(this.machineAndDeviceId);
        }
        else if (this.SelectedAbnormalDataClassification == AbnormalDataClassifications.MachineCondition)
        {
            filePath = this.machineConditionDataService.GetAbnormalMachineConditionDataPath(this.machineAndDeviceId, this.abnormalConditionId);
        }
        else if (this.SelectedAbnormalDataClassification == AbnormalDataClassifications.ChannelValue)
        {
            filePath = this.featuresAnalysisService.GetFilePathOfValuesMemorizedInMonitoringDevice(this.abnormalCondition);
        }
        else if (this.SelectedAbnormalDataClassification == AbnormalDataClassifications.ApplicationSetting)
        {
            filePath = this.featuresAnalysisService.GetApplicationSettingFilePath(this.abnormalCondition);
        }

        return filePath;
    }
}
