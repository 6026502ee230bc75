namespace DDTool.Domain.MonitoringDevice
{
    /// <summary>
    /// What the alarm settings of the device families share.
    /// </summary>
    internal static class MonitoringDeviceAlarm
    {
        /// <summary>
        /// Puts each parameter back to its default value; true when any value changed.
        /// </summary>
        internal static bool SetDefaultValues(params QuantityParameter[] parameters)
        {
            var changed = false;
            foreach (var parameter in parameters)
            {
                changed |= parameter.Value != parameter.DefaultValue;
                parameter.SetDefaultValue();
            }
            return changed;
        }
    }
}
