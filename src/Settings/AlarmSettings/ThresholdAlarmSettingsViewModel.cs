/*
 * Edits the temperature alarm thresholds of one K6pm device. These are sixteen segment rows, each
 * with absolute and difference caution and warning values, plus one sensor-wide caution and
 * warning pair. Initialize sets the ambient-temperature range and default, reads the device
 * thresholds and fills the rows. RefreshSegTemp supplies live segment temperatures that the
 * auto-calculation needs. Write converts the display strings back and sends them through
 * communicationViewModel. A maximum-temperature reset first asks for confirmation in a modal
 * popup. IsEnableWrite and IsEnableTempReset turn off their buttons while the matching
 * communication runs.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Controls;
using DDTool.Application.Project;
using DDTool.Domain.Communication;
using DDTool.Domain.Communication.K6PM;
using DDTool.Domain.Common;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.Domain.MonitoringDevice.K6PM.Settings;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Communication;
using DDTool.UI.Settings.AlarmSettings.ModalPopup;

namespace DDTool.UI.Settings.AlarmSettings;

internal class ThresholdAlarmSettingsViewModel : PropertyChangeNotifier
{

	public readonly IProjectService projectService;

	private readonly IK6pmCommunicationService k6pmCommunicationService;

	private readonly K6pm k6pm;

	private readonly CommunicationViewModel communicationViewModel;

	public readonly IModalPopupService modalPopupService;

	/// <summary>
	/// Cancellation ID handed only to ReadThreshold. Initialize replaces it on every call.
	/// </summary>
	private Guid cancelID;

	/// <summary>
	/// Last temperatures passed to RefreshSegTemp. AutoSetThreshold returns early while this is
	/// still null.
	/// </summary>
	private SegmentTemp segmentTempInfo;

	public SensorInfo SensorInfo => k6pm.CurrentSensorInfo;

	public string TempUnitStr => EnumDisplayTypeConverter.GetEnumDisplayAttributeValue(k6pm.CurrentTemperatureUnit);

	private ObservableCollection<ThresHold> listThreshold;

	public ObservableCollection<ThresHold> ListThreshold
	{
		get
		{
			return listThreshold;
		}
		set
		{
			listThreshold = value;
			RaisePropertyChanged("ListThreshold");
		}
	}

	private string internalCurTemp = string.Empty;

	public string InternalCurTemp
	{
		get
		{
			return internalCurTemp;
		}
		set
		{
			SetProperty(ref internalCurTemp, value, "InternalCurTemp");
		}
	}

	private string internalMaxTemp = string.Empty;

	public string InternalMaxTemp
	{
		get
		{
			return internalMaxTemp;
		}
		set
		{
			SetProperty(ref internalMaxTemp, value, "InternalMaxTemp");
		}
	}

	private string tempThresHoldCaution = string.Empty;

	public string TempThresHoldCaution
	{
		get
		{
			return tempThresHoldCaution;
		}
		set
		{
			if (tempThresHoldCaution != value)
			{
				// GetInternalTempValid either returns the reformatted input or the previous text,
				// so rejected input leaves the field unchanged.
				string internalTempValid = GetInternalTempValid(tempThresHoldCaution, value);
				SetProperty(ref tempThresHoldCaution, internalTempValid, "TempThresHoldCaution");
			}
		}
	}

	private string tempThresHoldWarning = string.Empty;

	public string TempThresHoldWarning
	{
		get
		{
			return tempThresHoldWarning;
		}
		set
		{
			if (tempThresHoldWarning != value)
			{
				string internalTempValid = GetInternalTempValid(tempThresHoldWarning, value);
				SetProperty(ref tempThresHoldWarning, internalTempValid, "TempThresHoldWarning");
			}
		}
	}

	private double ambientTemperature;

	public double AmbientTemperature
	{
		get
		{
			return ambientTemperature;
		}
		set
		{
			ambientTemperature = value;
			RaisePropertyChanged("AmbientTemperature");
		}
	}

	private double minAmbientTemperature;

	public double MinAmbientTemperature
	{
		get
		{
			return minAmbientTemperature;
		}
		set
		{
			// Notifications fire only when the value actually differs.
			if (minAmbientTemperature.CompareTo(value) != 0)
			{
				minAmbientTemperature = value;
				RaisePropertyChanged("MinAmbientTemperature");
			}
		}
	}

	private double maxAmbientTemperature;

	public double MaxAmbientTemperature
	{
		get
		{
			return maxAmbientTemperature;
		}
		set
		{
			if (maxAmbientTemperature.CompareTo(value) != 0)
			{
				maxAmbientTemperature = value;
				RaisePropertyChanged("MaxAmbientTemperature");
			}
		}
	}

	/// <summary>
	/// Set to false while a maximum-temperature reset is communicating, and back to true in that
	/// task's continuation.
	/// </summary>
	private bool isEnableTempReset = true;

	public bool IsEnableTempReset
	{
		get
		{
			return isEnableTempReset;
		}
		set
		{
			isEnableTempReset = value;
			RaisePropertyChanged("IsEnableTempReset");
		}
	}

	/// <summary>
	/// Set to false while thresholds are being written, and back to true in the write continuation.
	/// </summary>
	private bool isEnableWrite = true;

	public bool IsEnableWrite
	{
		get
		{
			return isEnableWrite;
		}
		set
		{
			isEnableWrite = value;
			RaisePropertyChanged("IsEnableWrite");
		}
	}

	/// <summary>
	/// Holds the thresholds last read by Initialize or last sent by OnWriteClicked.
	/// </summary>
	public SensorCautionThreshold ThresholdInfo { get; set; }

	private DelegateCommand tempResetClickCommand;

	public DelegateCommand TempResetClickCommand => tempResetClickCommand ?? (tempResetClickCommand = new DelegateCommand(delegate
	{
		OnTempResetClicked();
	}, () => true));

	private DelegateCommand writeClickCommand;

	public DelegateCommand WriteClickCommand => writeClickCommand ?? (writeClickCommand = new DelegateCommand(delegate
	{
		OnWriteClicked();
	}, () => true));

	private DelegateCommand calculationClickCommand;

	public DelegateCommand CalculationClickCommand => calculationClickCommand ?? (calculationClickCommand = new DelegateCommand(delegate
	{
		OnCalculationClicked();
	}, () => true));

	internal ThresholdAlarmSettingsViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId)
	{
		projectService = serviceContainer.GetItem<IProjectService>();
		k6pmCommunicationService = serviceContainer.GetItem<IK6pmCommunicationService>();
		// Throws when the ID is unknown or its monitoring device is not a K6pm.
		K6pm k6pm = projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId)?.MonitoringDevice as K6pm;
		if (k6pm == null)
		{
			throw new ArgumentNullException();
		}
		this.k6pm = k6pm;
		communicationViewModel = new CommunicationViewModel(serviceContainer, this.k6pm);
		modalPopupService = serviceContainer.GetItem<IModalPopupService>();
		ObservableCollection<ThresHold> thresholds = new ObservableCollection<ThresHold>();
		// Sixteen rows with IDs "00" to "15". RefreshSegTemp and AutoSetThreshold index the same 0
		// to 15 range by position.
		for (int i = 0; i <= 15; i++)
		{
			thresholds.Add(new ThresHold(i.ToString("D2")));
		}
		ListThreshold = thresholds;
	}

	private void OnTempResetClicked()
	{
		ResetMaxTempViewModel viewModel = new ResetMaxTempViewModel();
		viewModel.CloseRequested += delegate(object s, PopupWindowCloseEvnetArgs e)
		{
			OnConfirmationClosed(s, e);
		};
		modalPopupService.ShowModalPopup(this, viewModel);
	}

	private void OnConfirmationClosed(object sender, PopupWindowCloseEvnetArgs e)
	{
		// A null argument or any reason other than Cancel counts as confirmation.
		if (e == null || e.CloseReason != CloseReasons.Cancel)
		{
			IsEnableTempReset = false;
			// The reset button stays disabled until the communication task continues.
			communicationViewModel.ShowCommunicatingWith(async (Guid cancelId) => await k6pmCommunicationService.ResetMaxTemperature(k6pm.IpAddress, cancelId)).ContinueWith(delegate(Task<CommunicationResults> x)
			{
				_ = x.Result.IsAnyErrorOccured;
				IsEnableTempReset = true;
			});
		}
	}

	private void OnCalculationClicked()
	{
		AutoSetThreshold(AmbientTemperature);
	}

	private void OnWriteClicked()
	{
		if (ListThreshold == null)
		{
			return;
		}
		IsEnableWrite = false;
		SensorCautionThreshold data = new SensorCautionThreshold(k6pm.Id.ToString(), SensorInfo.No);
		foreach (ThresHold threshold in ListThreshold)
		{
			// Each row's display strings are converted back to device values with
			// CnvDispValueToTemp. Rows are keyed by SensorID, with null mapped to an empty ID.
			Threshold tempThreshold = new Threshold
			{
				Warning = K6pmConstants.CnvDispValueToTemp(threshold.TempWarning),
				Caution = K6pmConstants.CnvDispValueToTemp(threshold.TempCaution)
			};
			Threshold diffThreshold = new Threshold
			{
				Warning = K6pmConstants.CnvDispValueToTemp(threshold.TempDiffWarning),
				Caution = K6pmConstants.CnvDispValueToTemp(threshold.TempDiffCaution)
			};
			data.SetSegThreshold(threshold?.SensorID ?? string.Empty, tempThreshold, diffThreshold);
		}
		// The sensor-wide pair comes from the two validated text properties, not from a row.
		data.SensorThreshold.Warning = K6pmConstants.CnvDispValueToTemp(TempThresHoldWarning);
		data.SensorThreshold.Caution = K6pmConstants.CnvDispValueToTemp(TempThresHoldCaution);
		communicationViewModel.ShowCommunicatingWith(async (Guid cancelId) => await k6pmCommunicationService.WriteThreshold(data, k6pm, cancelId), null, confirmCompleted: true).ContinueWith(delegate(Task<CommunicationResults> x)
		{
			_ = x.Result.IsAnyErrorOccured;
			// ThresholdInfo takes the sent data whether or not an error was reported, and writing
			// is enabled again.
			ThresholdInfo = data;
			IsEnableWrite = true;
		});
	}

	public void RefreshSegTemp(SegmentTemp segTemp)
	{
		if (ListThreshold != null)
		{
			// Stored only when rows exist. AutoSetThreshold later reads these raw values.
			segmentTempInfo = segTemp;
			for (int i = 0; i <= 15; i++)
			{
				ThresHold threshold = ListThreshold[i];
				// The segment arrays must hold at least 16 entries, or indexing here throws.
				threshold.CurrentTemp = K6pmConstants.CnvTempToDispValue(segTemp.SegCurTemp[i]);
				threshold.MaxTemp = K6pmConstants.CnvTempToDispValue(segTemp.SegMaxTemp[i]);
			}
			InternalCurTemp = K6pmConstants.CnvTempToDispValue(segTemp.InternalCurTemp);
			InternalMaxTemp = K6pmConstants.CnvTempToDispValue(segTemp.InternalMaxTemp);
		}
	}

	public async void Initialize()
	{
		cancelID = Guid.NewGuid();
		// Celsius uses a 0 to 100 range. Any other unit uses 32 to 212, which is the same span in
		// Fahrenheit.
		if (k6pm.CurrentTemperatureUnit == TemperatureUnitRange.Celsius)
		{
			MinAmbientTemperature = 0.0;
			MaxAmbientTemperature = 100.0;
		}
		else
		{
			MinAmbientTemperature = 32.0;
			MaxAmbientTemperature = 212.0;
		}
		// Standard temperatures are keyed by the unit's name. AutoSetThreshold stores the last
		// ambient used, so a later Initialize restores it instead of the GetMaxStandardTemp
		// default.
		if (!SensorInfo.ThresholdAutoSetStdTemp.ContainsKey(k6pm.CurrentTemperatureUnit.ToString()))
		{
			AmbientTemperature = K6pmConstants.GetMaxStandardTemp(k6pm.CurrentTemperatureUnit);
		}
		else
		{
			AmbientTemperature = SensorInfo.ThresholdAutoSetStdTemp[k6pm.CurrentTemperatureUnit.ToString()];
		}
		// The read happens after the ambient setup. On error the method returns with the range set
		// but the rows and ThresholdInfo untouched.
		CommunicationResults<SensorCautionThreshold> communicationResults = await k6pmCommunicationService.ReadThreshold(k6pm, cancelID);
		if (communicationResults.IsAnyErrorOccured)
		{
			return;
		}
		ThresholdInfo = communicationResults.Option;
		if (ListThreshold == null)
		{
			return;
		}
		foreach (ThresHold threshold in ListThreshold)
		{
			// Each row receives its absolute and difference thresholds as display strings.
			ThresholdInfo.GetSegThreshold(threshold.SensorID ?? string.Empty, out var tempThreshold, out var diffThreshold);
			threshold.TempCaution = tempThreshold.CautionDispValue;
			threshold.TempWarning = tempThreshold.WarningDispValue;
			threshold.TempDiffCaution = diffThreshold.CautionDispValue;
			threshold.TempDiffWarning = diffThreshold.WarningDispValue;
		}
		// These go through the validating setters, so a value outside 0 to 999.9 keeps the
		// previous text.
		TempThresHoldCaution = ThresholdInfo.SensorThreshold.CautionDispValue;
		TempThresHoldWarning = ThresholdInfo.SensorThreshold.WarningDispValue;
	}

	/// <summary>
	/// Uses segmentTempInfo, so it does nothing before RefreshSegTemp has supplied temperatures at
	/// least once.
	/// </summary>
	private void AutoSetThreshold(double sTemp)
	{
		if (segmentTempInfo == null)
		{
			return;
		}
		double caution;
		double warning;
		double diffCaution;
		double diffWarning;
		// Saves AmbientTemperature under the current unit so the next Initialize starts from it.
		SensorInfo.ThresholdAutoSetStdTemp[k6pm.CurrentTemperatureUnit.ToString()] = AmbientTemperature;
		AutoCalcThreshold autoCalcThreshold = new AutoCalcThreshold(k6pm.CurrentTemperatureUnit);
		// Raw temperatures are divided by 10, so a stored 253 becomes 25.3 before CalcSeg uses it.
		double internalMaxTemp = (double)segmentTempInfo.InternalMaxTemp / 10.0;
		for (int i = 0; i <= 15; i++)
		{
			double sMaxTemp = (double)segmentTempInfo.SegMaxTemp[i] / 10.0;
			autoCalcThreshold.CalcSeg(sTemp, sMaxTemp, internalMaxTemp, out caution, out warning, out diffCaution, out diffWarning);
			if (ListThreshold == null)
			{
				return;
			}
			ThresHold threshold = ListThreshold[i];
			// Results are formatted to one decimal, so 41.26 appears as "41.3". Segment row values
			// are not passed through GetInternalTempValid here.
			threshold.TempWarning = warning.ToString("0.0");
			threshold.TempCaution = caution.ToString("0.0");
			threshold.TempDiffWarning = diffWarning.ToString("0.0");
			threshold.TempDiffCaution = diffCaution.ToString("0.0");
		}
		autoCalcThreshold.CalcSensor(sTemp, out var sensorCaution, out var sensorWarning);
		// The sensor-wide results do go through the validating setters, so out-of-range results
		// keep the old text.
		TempThresHoldWarning = sensorWarning.ToString("0.0");
		TempThresHoldCaution = sensorCaution.ToString("0.0");
	}

	private string GetInternalTempValid(string oldValue, string newValue)
	{
		// Only digits and a decimal point are allowed, with no sign, spaces or group separators,
		// so "-1" fails to parse and the old value returns. "12.5" passes the parse and still has
		// to satisfy IsMinorityDigits with 1.
		if (double.TryParse(newValue, NumberStyles.AllowDecimalPoint, NumberFormatInfo.CurrentInfo, out var value) && K6pmConstants.IsMinorityDigits(value, 1))
		{
			double minValue = 0.0;
			// The range 0 to 999.9 is inclusive. For example, "1000" returns the old value, while
			// "7" that is accepted becomes "7.0".
			if (value < minValue || value > 999.9)
			{
				return oldValue;
			}
			return value.ToString("0.0");
		}
		return oldValue;
	}

}
