using System.ComponentModel;

namespace DDTool.Domain.Communication.K6PM
{
    /// <summary>
    /// The state of one sensor: whether the device has data from it.
    /// </summary>
    public class SensorStatus : ComDataBase, INotifyPropertyChanged
    {
        /// <summary>
        /// The sensor state the device reports.
        /// </summary>
        public enum StatusBit
        {
            Data_notExist,
            Data_exist,
        }

        private bool isValid;

        public SensorStatus(string devNo, string sensorNo) : base(devNo)
        {
            SensorNo = sensorNo;
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// The sensor number as text, from "1".
        /// </summary>
        public string SensorNo { get; }

        public StatusBit Status { get; set; }

        /// <summary>
        /// Whether the sensor is there; a read sets it from Status.
        /// </summary>
        public bool IsValid
        {
            get => isValid;
            set
            {
                isValid = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsValid)));
            }
        }
    }
}
