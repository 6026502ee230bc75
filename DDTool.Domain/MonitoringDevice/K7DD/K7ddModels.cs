/*
 * Lists the K7DD models; the single member's description matches K7dd.ModelName.
 */
using System.ComponentModel;

namespace DDTool.Domain.MonitoringDevice.K7DD
{
    public enum K7ddModels
    {
        [Description("K7DD-PQ")]
        Model01,
    }
}
