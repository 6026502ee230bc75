/*
 * Turns K6PM cell temperatures into heat map pixels and maps a point on the displayed map back to
 * its cell index; the two methods share only the CellTempList grid size.
 */
using DDTool.Application.MonitoringDevices;
using DDTool.Application.Project;
using DDTool.Domain.Communication.K6PM;

namespace DDTool.Application.K6pmImage
{
    public class K6pmImageService : IK6pmImageService
    {
        private readonly IProjectService projectService;

        private readonly IMonitoringDeviceService monitoringDeviceService;

        public K6pmImageService(IProjectService projectService, IMonitoringDeviceService monitoringDeviceService)
        {
            this.projectService = projectService;
            this.monitoringDeviceService = monitoringDeviceService;
        }

        public byte[] GetHeatMapPixels(short[] cellTemps, double lower, double upper)
        {
            var pixels = new byte[cellTemps.Length * 4];
            for (var i = 0; i < cellTemps.Length; i++)
            {
                var temp = cellTemps[i] / 10.0;
                // t is the cell's position between lower and upper, clamped to 0..1; if upper is
                // not above lower, it steps at upper. E.g. lower 20, upper 30, cell 253 gives
                // 25.3° and t 0.53.
                var t = upper > lower ? Math.Clamp((temp - lower) / (upper - lower), 0, 1) : (temp >= upper ? 1 : 0);
                // The hue runs from 240° (blue) down to 0° (red), at full saturation and value.
                var sector = (1 - t) * 4;
                // For t 0.53, sector is 1.88, so x is 0.12 and the second case yields (0.12, 1,
                // 0), a yellowish green.
                var x = 1 - Math.Abs(sector % 2 - 1);
                var (r, g, b) = sector switch
                {
                    < 1 => (1.0, x, 0.0),
                    < 2 => (x, 1.0, 0.0),
                    < 3 => (0.0, 1.0, x),
                    _ => (0.0, x, 1.0),
                };
                // Bytes go in BGRA order, with alpha fully opaque.
                pixels[i * 4] = (byte)Math.Round(b * 255);
                pixels[i * 4 + 1] = (byte)Math.Round(g * 255);
                pixels[i * 4 + 2] = (byte)Math.Round(r * 255);
                pixels[i * 4 + 3] = 255;
            }
            return pixels;
        }

        public int GetCellIndex(double x, double y, double width, double height)
        {
            if (x < 0 || y < 0 || x >= width || y >= height)
            {
                return -1;
            }
            // The bounds check keeps the truncated column below Columns and the row below Rows.
            var column = (int)(x * CellTempList.Columns / width);
            var row = (int)(y * CellTempList.Rows / height);
            return row * CellTempList.Columns + column;
        }
    }
}
