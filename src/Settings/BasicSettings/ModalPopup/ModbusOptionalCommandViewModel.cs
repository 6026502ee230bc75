/*
 * Backs a popup that sends a hand-built Modbus request to a monitoring device and shows the reply.
 * The unit id, function code and data are edited as hex text, and every edit refreshes the spaced
 * Request preview and clears Response. The preset commands only fill these fields for the current
 * model. The execute command parses the fields into bytes, sends them through
 * IModbusCommunicationService and writes either the spaced reply or a status word. While a send is
 * pending, IsCommunicating blocks the commands and a timer animates dots in Response.
 */
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6CM;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;
using System.Globalization;
using System.Windows.Threading;

namespace DDTool.UI.Settings.BasicSettings.ModalPopup
{
    /// <summary>
    /// ModbusOptionalCommandViewModel. 
    /// </summary>
    internal class ModbusOptionalCommandViewModel : PopupViewModelBase
    {

        #region プロパティ始まり
        /// <summary>
        /// Set by the view on Loaded and null until then, so it is invoked with a null check after
        /// a send.
        /// </summary>
        internal DelegateCommand FocusCommand { get; set; }
        private readonly IModbusCommunicationService modbusCommunicationService;
        private readonly IMonitoringDevice monitoringDevice;
        /// <summary>
        /// One id for the popup's whole life; it is used for every send and cancelled on close.
        /// </summary>
        private readonly Guid communicationCancelId;
        /// <summary>
        /// Runs every 500 ms, only between the start and end of a send.
        /// </summary>
        private readonly DispatcherTimer coffeecupTimer;
        private Models currentModel;
        public Models CurrentModel
        {
            get => currentModel;
            set => SetProperty(ref currentModel, value);
        }
        private bool isCommunicating;
        public bool IsCommunicating
        {
            get => isCommunicating;
            set => SetProperty(ref isCommunicating, value);
        }
        private string unitId = string.Empty;
        public string UnitId
        {
            get => unitId;
            set
            {
                SetProperty(ref unitId, value);
                RaisePropertyChanged(nameof(Request));
                Response = string.Empty;
            }
        }
        private string functionCode = string.Empty;
        public string FunctionCode
        {
            get => functionCode;
            set
            {
                SetProperty(ref functionCode, value);
                RaisePropertyChanged(nameof(Request));
                Response = string.Empty;
            }
        }
        private string data = string.Empty;
        public string Data
        {
            get => data;
            set
            {
                SetProperty(ref data, value);
                RaisePropertyChanged(nameof(Request));
                Response = string.Empty;
            }
        }
        private DelegateCommand executeClickedCommand;
        public DelegateCommand ExecuteClickedCommand
        {
            get => executeClickedCommand ?? (executeClickedCommand = new DelegateCommand(() => OnExecuteClicked(), () => CanExecute()));
        }
        /// <summary>
        /// Rebuilt on every read, e.g. UnitId "01", FunctionCode "06" and Data "D0000001" give "01
        /// 06 D0 00 00 01".
        /// </summary>
        public string Request => GetRequestText();
        private string response = string.Empty;
        public string Response
        {
            get => response;
            set
            {
                SetProperty(ref response, value);
                RaisePropertyChanged(nameof(Response));
            }
        }
        #endregion      
        #region コマンド
        private DelegateCommand softwareResetCommand;
        public DelegateCommand SoftwareResetCommand
        {
            // The preset commands are blocked during a send, but they never send anything
            // themselves; they only rewrite the fields.
            get => softwareResetCommand ?? (softwareResetCommand = new DelegateCommand(() => OnSoftwareResetClicked(), () => !IsCommunicating));
        }
        private DelegateCommand resetMinMaxCommand;
        public DelegateCommand ResetMinMaxCommand
        {
            get => resetMinMaxCommand ?? (resetMinMaxCommand = new DelegateCommand(() => ResetMinMaxClicked(), () => !IsCommunicating));
        }
        private DelegateCommand automaticMeasurementStartCommand;
        public DelegateCommand AutomaticMeasurementStartCommand
        {
            get => automaticMeasurementStartCommand ?? (automaticMeasurementStartCommand = new DelegateCommand(() => OnAutomaticMeasurementStartClicked(), () => !IsCommunicating));
        }
        private DelegateCommand switchToOperationStopCommand;
        public DelegateCommand SwitchToOperationStopCommand
        {
            get => switchToOperationStopCommand ?? (switchToOperationStopCommand = new DelegateCommand(() => OnSwitchToOperationStopClicked(), () => !IsCommunicating));
        }
        private DelegateCommand initializeSettingValuesCommand;
        public DelegateCommand InitializeSettingValuesCommand
        {
            get => initializeSettingValuesCommand ?? (initializeSettingValuesCommand = new DelegateCommand(() => OnInitializeSettingValuesClicked(), () => !IsCommunicating));
        }
        private DelegateCommand setDefaultValueCommand;
        public DelegateCommand SetDefaultValueCommand
        {
            get => setDefaultValueCommand ?? (setDefaultValueCommand = new DelegateCommand(() => OnSetDefaultValueClicked(), () => !IsCommunicating));
        }
        private DelegateCommand closeCommand;
        public DelegateCommand CloseCommand
        {
            // Close stays enabled during a send, so a pending request can be cancelled.
            get => closeCommand ?? (closeCommand = new DelegateCommand(() => OnCloseClicked(), () => true));
        }
        private DelegateCommand alarmLatchReleaseCommand;
        public DelegateCommand AlarmLatchReleaseCommand
        {
            get => alarmLatchReleaseCommand ?? (alarmLatchReleaseCommand = new DelegateCommand(() => OnAlarmLatchReleaseClicked(), () => !IsCommunicating));
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ModbusOptionalCommandViewModel"/> class.
        /// </summary>
        /// <param name="modbusCommunicationService">modbusCommunicationService.</param>
        /// <param name="monitoringDevice">monitoringDevice.</param>
        /// <param name="currentModel">currentModel.</param>
        internal ModbusOptionalCommandViewModel(IModbusCommunicationService modbusCommunicationService, IMonitoringDevice monitoringDevice, Models currentModel = Models.K6PM)
        {
            this.modbusCommunicationService = modbusCommunicationService;
            this.CurrentModel = currentModel;
            this.communicationCancelId = Guid.NewGuid();

            coffeecupTimer = new DispatcherTimer();
            //コーヒーカップの回る処理を0.5秒毎
            coffeecupTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            coffeecupTimer.Tick += (s, e) => Coffeecup();

            this.monitoringDevice = monitoringDevice;
            // For K6PM, K6DX and K6NX the unit id is the device's slave address as two hex digits,
            // e.g. 1 gives "01", and stays empty if the device is not an IModbusRtuSlave; for the
            // K6CM models it is "FF".
            switch (CurrentModel)
            {
                case Models.K6PM:
                case Models.K6DX:
                case Models.K6NX:
                    if (monitoringDevice is IModbusRtuSlave ms)
                    {
                        UnitId = ms.SlaveAddress.Value.ToString("X2");
                    }
                    break;
                case Models.K6CM:
                case Models.K6CM_Pro:
                    UnitId = "FF";
                    break;
                default:
                    return;
            }
        }
        private async void OnExecuteClicked()
        {
            // UnitId and FunctionCode must each parse as one hex byte, e.g. "06", and Data hold
            // only hex digits; otherwise nothing is sent.
            if (!byte.TryParse(UnitId, NumberStyles.HexNumber, null, out var tgtId) ||
                !byte.TryParse(FunctionCode, NumberStyles.HexNumber, null, out var tgtFunctionCode) ||
                !Data.All(Uri.IsHexDigit))
            {
                return;
            }
            // Sets IsCommunicating, which disables the other commands, before awaiting the send.
            OnCommunicationPreExecuted();
            var tgtData = GetBytes(Data);
            var results = await modbusCommunicationService.SendAsync(monitoringDevice.IpAddress, tgtId, tgtFunctionCode, tgtData, communicationCancelId);
            OnCommunicationPostExecuted(results);
            // Moves focus to the view, then raises a change with a null name, which tells WPF that
            // every property changed, so all bindings are re-read.
            FocusCommand?.Execute(null);
            RaisePropertyChanged(null);
        }
        private void OnCommunicationPreExecuted()
        {
            IsCommunicating = true;
            Response = string.Empty;
            coffeecupTimer.Start();
        }
        /// <summary>
        /// Stops the dots and reports cancel, timeout or invalid response, checked in that order;
        /// otherwise the reply is shown in two-character groups.
        /// </summary>
        private void OnCommunicationPostExecuted(CommunicationResults<string> results)
        {
            coffeecupTimer.Stop();
            IsCommunicating = false;

            if (results.IsCanceled)
            {
                Response = "Canceled";
                return;
            }
            if (results.IsTimeout)
            {
                Response = "Timeout";
                return;
            }
            if (results.IsInvalidResponse)
            {
                Response = "Invalid Response";
                return;
            }
            Response = GetEveryTwoSeparated(results.Option);
        }
        /// <summary>
        /// Each tick moves Response from empty or ". . ." to ".", from "." to ". ." and from ". ."
        /// to ". . ."; any other text is left alone, so a reply ends the cycle.
        /// </summary>
        private void Coffeecup()
        {
            if (Response == string.Empty || response == ". . .")
            {
                Response = ".";
                return;
            }
            if (response == ".")
            {
                Response = ". .";
                return;
            }
            if (response == ". .")
            {
                Response = ". . .";
                return;
            }
        }
        
        /// <summary>
        /// ２文字づつのバイトへ変換
        /// </summary>
        /// <param name="hexText">２文字づつの文字列</param>
        /// <returns>バイト配列</returns>
        private static byte[] GetBytes(string hexText)
        {
            // Reads two characters per byte and pads an odd last digit with '0', so "ABC" gives
            // 0xAB, 0xC0.
            var values = new List<byte>();
            for (var i = 0; i < hexText.Length; i += 2)
            {
                var left = hexText[i];
                var right = '0';
                if (i + 1 < hexText.Length)
                {
                    right = hexText[i + 1];
                }
                values.Add(Convert.ToByte($"{left}{right}", 16));
            }
            return values.ToArray();
        }
        private bool CanExecute()
        {
            // Only the lengths of UnitId and FunctionCode are checked here; OnExecuteClicked still
            // validates the hex content.
            return unitId != string.Empty &&
               unitId.Length == 2 &&
               functionCode != string.Empty &&
               functionCode.Length == 2 &&
               data != string.Empty &&
               !IsCommunicating;
        }
        private string GetRequestText()
        {
            var tgtId = GetEveryTwoSeparated(this.UnitId);
            var tgtFunctionCode = GetEveryTwoSeparated(this.FunctionCode);
            var tgtData = GetEveryTwoSeparated(this.Data);
            return $"{tgtId} {tgtFunctionCode} {tgtData}";
        }

        /// <summary>
        /// ２文字毎にスペースで文字列を埋める
        /// </summary>
        /// <param name="input">入力文字列</param>
        /// <returns>スペースで埋めた文字列</returns>
        private static string GetEveryTwoSeparated(string input)
        {
            // An odd last character is paired with '_', so "ABC" gives "AB C_", and an empty input
            // gives an empty string.
            string tgtStr = string.Empty;
            for (int i = 0; i < input.Length; i += 2)
            {
                var left = input[i];
                var right = '_';
                if (i + 1 < input.Length)
                {
                    right = input[i + 1];
                }

                if (tgtStr == string.Empty)
                {
                    tgtStr = $"{left}{right}";
                    continue;
                }
                tgtStr = $"{tgtStr} {left}{right}";
            }
            return tgtStr;
        }

        /// <summary>
        /// Every preset sets function code "06" and Data as two four-digit hex words, e.g. 0xD000
        /// and 0x0001 give "D0000001".
        /// </summary>
        private void OnSoftwareResetClicked()
        {
            this.FunctionCode = 0x06.ToString("X2");

            switch (CurrentModel)
            {
                case Models.K6PM:
                    this.Data = 0xD000.ToString("X4") + 0x0001.ToString("X4");
                    break;
                case Models.K6DX:
                    this.Data = 0xD000.ToString("X4") + 0x0001.ToString("X4");
                    break;
                case Models.K6NX:
                    this.Data = 0x0000.ToString("X4") + 0x0600.ToString("X4");
                    break;
                case Models.K6CM:
                    this.Data = 0xD000.ToString("X4") + K6cmDataRange.SoftwareReset.ToString("X4");
                    break;
                case Models.K6CM_Pro:
                    this.Data = 0xD000.ToString("X4") + K6cmDataRange.SoftwareReset.ToString("X4");
                    break;
            }
        }

        /// <summary>
        /// The same data is used for every model.
        /// </summary>
        private void OnAutomaticMeasurementStartClicked()
        {
            this.FunctionCode = 0x06.ToString("X2");
            this.Data = 0x0000.ToString("X4") + 0x0100.ToString("X4");
        }
        /// <summary>
        /// Uses the K6cmDataRange value whatever the current model is.
        /// </summary>
        private void ResetMinMaxClicked()
        {
            this.FunctionCode = 0x06.ToString("X2");
            this.Data = 0xD001.ToString("X4") + K6cmDataRange.MaxMinReset.ToString("X4");
        }
        private void OnSwitchToOperationStopClicked()
        {
            this.FunctionCode = 0x06.ToString("X2");

            // Only K6PM and K6DX get new data; for other models Data keeps its previous text.
            switch (CurrentModel)
            {
                case Models.K6PM:
                    this.Data = 0xD002.ToString("X4") + 0x0001.ToString("X4");
                    break;
                case Models.K6DX:
                    this.Data = 0xD002.ToString("X4") + 0x0001.ToString("X4");
                    break;
            }
        }

        private void OnInitializeSettingValuesClicked()
        {
            this.FunctionCode = 0x06.ToString("X2");

            // K6CM and K6CM_Pro get only the function code here, and Data stays as it was.
            switch (CurrentModel)
            {
                case Models.K6PM:
                    this.Data = 0xD001.ToString("X4") + 0x0001.ToString("X4");
                    break;
                case Models.K6DX:
                    this.Data = 0xD001.ToString("X4") + 0x0001.ToString("X4");
                    break;
                case Models.K6NX:
                    this.Data = 0x0000.ToString("X4") + 0x0B00.ToString("X4");
                    break;
            }
        }
        private void OnAlarmLatchReleaseClicked()
        {
            this.FunctionCode = 0x06.ToString("X2");

            // Only K6DX gets data; other models keep their previous Data.
            if (this.CurrentModel == Models.K6DX)
            {
                this.Data = 0xD003.ToString("X4") + 0x0001.ToString("X4");
            }
        }
        /// <summary>
        /// Clears the function code and data, then restores the unit id the constructor would
        /// choose.
        /// </summary>
        private void OnSetDefaultValueClicked()
        {
            this.FunctionCode = string.Empty;
            this.Data = string.Empty;

            switch (this.CurrentModel)
            {
                case Models.K6PM:
                case Models.K6DX:
                case Models.K6NX:
                    if (monitoringDevice is IModbusRtuSlave ms)
                    {
                        UnitId = ms.SlaveAddress.Value.ToString("X2");
                    }
                    break;
                case Models.K6CM:
                case Models.K6CM_Pro:
                    UnitId = "FF";
                    break;
                default:
                    return;
            }
        }
        private void OnCloseClicked()
        {
            // Cancels a pending send through the shared id before closing.
            modbusCommunicationService.Cancel(communicationCancelId);
            RaiseCloseRequest();
        }
    }
}
