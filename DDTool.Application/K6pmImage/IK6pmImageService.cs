namespace DDTool.Application.K6pmImage
{
    /// <summary>
    /// The heat map of a K6PM thermal image (Domain.Communication.K6PM.CellTempList).
    /// </summary>
    public interface IK6pmImageService
    {
        /// <summary>
        /// The heat map as BGRA32 pixels, one per cell, row by row (CellTempList.Columns ×
        /// CellTempList.Rows). The cell temperatures are in tenths of a degree; a cell at or below
        /// lower (degrees) is blue, at or above upper red, and in between its colour runs through
        /// cyan, green and yellow.
        /// </summary>
        byte[] GetHeatMapPixels(short[] cellTemps, double lower, double upper);

        /// <summary>
        /// The index of the cell under the point (x, y) of the heat map shown with the given size;
        /// -1 outside it.
        /// </summary>
        int GetCellIndex(double x, double y, double width, double height);
    }
}
