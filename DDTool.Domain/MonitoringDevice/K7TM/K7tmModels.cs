/*
 * Lists the K7TM models; its single member is described as K7TM-A2.
 */
using System.ComponentModel;

namespace DDTool.Domain.MonitoringDevice.K7TM
{
    public enum K7tmModels
    {
        [Description("K7TM-A2")]
        Model01,
    }
}
