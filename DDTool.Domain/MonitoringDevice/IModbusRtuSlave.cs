namespace DDTool.Domain.MonitoringDevice
{
    /// <summary>
    /// A device that is reached as a Modbus slave with its own slave address (the unit id).
    /// </summary>
    public interface IModbusRtuSlave
    {
        QuantityParameter SlaveAddress { get; }
    }
}
