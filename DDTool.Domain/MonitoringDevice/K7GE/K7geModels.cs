/*
 * Lists the K7GE models; the single member's description matches K7ge.ModelName.
 */
using System.ComponentModel;

namespace DDTool.Domain.MonitoringDevice.K7GE
{
    public enum K7geModels
    {
        [Description("K7GE-MG")]
        Model01,
    }
}
