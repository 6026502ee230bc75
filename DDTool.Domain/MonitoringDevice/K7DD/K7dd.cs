/*
 * Makes the K7DD a Modbus RTU slave device that records which model it is.
 */
namespace DDTool.Domain.MonitoringDevice.K7DD
{
    public partial class K7dd : ModbusRtuSlaveDeviceBase
    {
        /// <summary>
        /// For the project file.
        /// </summary>
        public K7dd()
        {
        }

        public K7dd(K7ddModels model)
        {
            Model = model;
        }

        public K7ddModels Model { get; set; }

        /// <summary>
        /// Fixed text, whatever Model holds.
        /// </summary>
        public override string ModelName => "K7DD-PQ";
    }
}
