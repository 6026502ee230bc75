namespace DDTool.Domain.Communication.K6PM
{
    /// <summary>
    /// The thermal image of a sensor: the cell temperatures in tenths of a degree of the device's
    /// unit, row by row from the top left.
    /// </summary>
    public class CellTempList
    {
        public const int Columns = 8;

        public const int Rows = 8;

        public const int CellCount = Columns * Rows;

        /// <summary>
        /// False when the device has no image ready; the cells are then not valid.
        /// </summary>
        public bool Result { get; init; }

        public short[] CellTemps { get; init; } = new short[CellCount];

        public short[] GetCellTempValues() => CellTemps;
    }
}
