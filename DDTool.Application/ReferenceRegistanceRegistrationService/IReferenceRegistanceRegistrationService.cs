using DDTool.Domain.MonitoringDevice.K7TM;

namespace DDTool.Application.ReferenceRegistanceRegistrationService
{
    public interface IReferenceRegistanceRegistrationService
    {
        /// <summary>
        /// Sets the reference resistance of a channel of the K7tm (0 is CH1, 1 is CH2) to the mean
        /// of the measured heater resistances (Ω); false, and nothing changes, when there are none.
        /// Writing it to the device is left to the caller.
        /// </summary>
        bool RegisterReferenceResistance(K7tm k7tm, int channelIndex, IEnumerable<double> resistances);
    }
}
