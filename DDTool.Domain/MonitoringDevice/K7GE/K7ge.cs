/*
 * Makes the K7GE a Modbus RTU slave device that records which model it is.
 */
namespace DDTool.Domain.MonitoringDevice.K7GE
{
    public partial class K7ge : ModbusRtuSlaveDeviceBase
    {
        /// <summary>
        /// For the project file.
        /// </summary>
        public K7ge()
        {
        }

        public K7ge(K7geModels model)
        {
            Model = model;
        }

        public K7geModels Model { get; set; }

        /// <summary>
        /// Fixed text, whatever Model holds.
        /// </summary>
        public override string ModelName => "K7GE-MG";
    }
}
