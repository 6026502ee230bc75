namespace DDTool.Domain.MonitoringDevice
{
    /// <summary>
    /// The device families and the model groups the screens tell apart.
    /// </summary>
    public enum Models
    {
        None,
        K6CM,
        K6PM,
        K7DD,
        K7GE,
        K7TM,
        K6DX,
        K6NX,
        K6CM_Pro,
        EMX30,
        Temperature,
        Condition,
    }
}
