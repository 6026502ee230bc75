namespace DDTool.Domain.MonitoringDevice.K7DD
{
    public partial class K7dd : MonitoringDeviceBase, IModbusRtuSlave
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

        public override string ModelName => "K7DD-PQ";

        /// <summary>
        /// The Modbus unit id of the device.
        /// </summary>
        public QuantityParameter SlaveAddress { get; set; } = new(1, 247, 0, 1);
    }
}
