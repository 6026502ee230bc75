namespace DDTool.Domain.MonitoringDevice.K6CM
{
    public partial class K6cm
    {
        /// <summary>
        /// The motor shaft diameter: 1 to 999 mm.
        /// </summary>
        public QuantityParameter MotorShaftDiameter { get; set; } = new(1, 999, 0, 50, "mm");

        /// <summary>
        /// Whether the motor speed is given as the drive frequency or as the rotation speed.
        /// </summary>
        public RotationOrDriveTypes RotationOrDrive { get; set; } = RotationOrDriveTypes.Frequency;

        /// <summary>
        /// The drive frequency of the motor: 1 to 998 Hz.
        /// </summary>
        public QuantityParameter DriveFrequency { get; set; } = new(1, 998, 0, 60, "Hz");

        /// <summary>
        /// The rotation speed of the motor: 1 to 59999 r/min.
        /// </summary>
        public QuantityParameter RotationSpeed { get; set; } = new(1, 59999, 0, 1800, "r/min");

        /// <summary>
        /// Puts the alarm settings back to their defaults; true when any value changed.
        /// </summary>
        public bool SetDefaultValuesToAlarmSettings()
        {
            var changed = RotationOrDrive != RotationOrDriveTypes.Frequency;
            RotationOrDrive = RotationOrDriveTypes.Frequency;
            return MonitoringDeviceAlarm.SetDefaultValues(MotorShaftDiameter, DriveFrequency, RotationSpeed) || changed;
        }
    }

    /// <summary>
    /// How the motor speed of a K6CM is given.
    /// </summary>
    public enum RotationOrDriveTypes
    {
        Frequency,
        Rotation,
    }
}
