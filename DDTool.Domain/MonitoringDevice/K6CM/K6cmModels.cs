/*
 * The K6CM models; K6cm01 is the only member and the default.
 */
namespace DDTool.Domain.MonitoringDevice.K6CM
{
    public enum K6cmModels
    {
        K6cm01,
    }
}
