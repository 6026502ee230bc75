namespace DDTool.Domain.Communication
{
    /// <summary>
    /// What one logging poll read from a device: the values of its logging-target features, in the
    /// order of IMonitoringDevice.GetLoggingFeatures, and of its statuses (0 or 1), in the order of
    /// GetLoggingTargetStatusNames.
    /// </summary>
    public record LoggingValues(double[] FeatureValues, int[] StatusValues);
}
