/*
 * Binds the K7TM partial class to the Modbus slave device base and keeps the chosen model, while
 * ModelName stays K7TM-A2 whatever Model holds.
 */
namespace DDTool.Domain.MonitoringDevice.K7TM
{
    public partial class K7tm : ModbusRtuSlaveDeviceBase
    {
        /// <summary>
        /// For the project file.
        /// </summary>
        public K7tm()
        {
        }

        public K7tm(K7tmModels model)
        {
            Model = model;
        }

        public K7tmModels Model { get; set; }

        public override string ModelName => "K7TM-A2";
    }
}
