using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DDTool.Application.K6pmImage;
using DDTool.Application.Project;
using DDTool.Domain.Common;
using DDTool.Domain.Communication.K6PM;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.Infrastructure.Utilities;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// The thermal image of a K6PM sensor over its photo: the heat map of the last cell
    /// temperatures, drawn between the colour scale limits, with the temperature of the cell under
    /// the mouse as tooltip.
    /// </summary>
    internal class ThermalImageViewModel : PropertyChangeNotifier
    {
        private readonly IK6pmImageService k6pmImageService;
        private readonly K6pm k6pm;
        private short[]? heatValues;
        private ImageSource? currentThImage;
        private ImageSource? currentOptImage;
        private string? thImageToolTip;
        private bool isOperationEnabled = true;
        private double colorScaleUpper;
        private double colorScaleLower;

        /// <summary>
        /// Whether the colour scale limits are shown for editing.
        /// </summary>
        public bool IsColorScaleVisible { get; }

        public string CurrentOptImagePath { get; set; } = string.Empty;

        /// <summary>
        /// The photo of the sensor.
        /// </summary>
        public ImageSource? CurrentOptImage
        {
            get => currentOptImage;
            set => SetProperty(ref currentOptImage, value);
        }

        /// <summary>
        /// The heat map; null until cell temperatures arrive.
        /// </summary>
        public ImageSource? CurrentThImage
        {
            get => currentThImage;
            private set => SetProperty(ref currentThImage, value);
        }

        /// <summary>
        /// Null while no cell is under the mouse, so no tooltip shows.
        /// </summary>
        public string? ThImageToolTip
        {
            get => thImageToolTip;
            private set => SetProperty(ref thImageToolTip, value);
        }

        /// <summary>
        /// False after a failed read, until cell temperatures arrive again.
        /// </summary>
        public bool IsOperationEnabled
        {
            get => isOperationEnabled;
            set => SetProperty(ref isOperationEnabled, value);
        }

        /// <summary>
        /// In degrees of the device's temperature unit; a cell at or above it is red.
        /// </summary>
        public double ColorScaleUpper
        {
            get => colorScaleUpper;
            set
            {
                if (SetProperty(ref colorScaleUpper, value)) { DrawHeatMap(); }
            }
        }

        /// <summary>
        /// A cell at or below it is blue.
        /// </summary>
        public double ColorScaleLower
        {
            get => colorScaleLower;
            set
            {
                if (SetProperty(ref colorScaleLower, value)) { DrawHeatMap(); }
            }
        }

        /// <summary>
        /// The colour scale starts at 0–100 °C, or 32–212 °F.
        /// </summary>
        internal ThermalImageViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId, bool isColorScaleVisible)
        {
            k6pmImageService = serviceContainer.GetItem<IK6pmImageService>();
            k6pm = serviceContainer.GetItem<IProjectService>().Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId)?.MonitoringDevice as K6pm
                ?? throw new ArgumentNullException(nameof(machineAndDeviceId));
            IsColorScaleVisible = isColorScaleVisible;
            var isCelsius = k6pm.CurrentTemperatureUnit == TemperatureUnitRange.Celsius;
            colorScaleLower = isCelsius ? 0 : 32;
            colorScaleUpper = isCelsius ? 100 : 212;
        }

        /// <summary>
        /// Forgets the cell temperatures and the heat map.
        /// </summary>
        public void Initialize()
        {
            heatValues = null;
            CurrentThImage = null;
            ThImageToolTip = null;
            IsOperationEnabled = true;
        }

        /// <summary>
        /// Takes the cell temperatures of a CellTempList (tenths of a degree) and draws them.
        /// </summary>
        public void SetHeatValues(short[] values)
        {
            heatValues = values;
            IsOperationEnabled = true;
            DrawHeatMap();
        }

        /// <summary>
        /// Shows the temperature of the cell at point, on the heat map shown with that size.
        /// </summary>
        public void SetThImageToolTip(Point point, double width, double height)
        {
            var index = k6pmImageService.GetCellIndex(point.X, point.Y, width, height);
            ThImageToolTip = heatValues == null || index < 0 || index >= heatValues.Length
                ? null
                : $"{heatValues[index] / 10.0:0.0} {k6pm.CurrentTemperatureUnit.GetEnumDisplayAttributeValue()}";
        }

        public void HideThImageToolTip()
        {
            ThImageToolTip = null;
        }

        private void DrawHeatMap()
        {
            if (heatValues == null) { return; }
            var pixels = k6pmImageService.GetHeatMapPixels(heatValues, ColorScaleLower, ColorScaleUpper);
            var image = BitmapSource.Create(CellTempList.Columns, CellTempList.Rows, 96, 96, PixelFormats.Bgra32, null, pixels, CellTempList.Columns * 4);
            image.Freeze();
            CurrentThImage = image;
        }
    }
}
