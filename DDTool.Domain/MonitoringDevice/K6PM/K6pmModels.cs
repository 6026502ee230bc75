/*
 * The K6PM models; Model01 is the only member and the default.
 */
namespace DDTool.Domain.MonitoringDevice.K6PM
{
    public enum K6pmModels
    {
        Model01,
    }
}
