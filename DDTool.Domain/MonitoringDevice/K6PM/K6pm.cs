/*
 * A K6PM device with its model, which is given at creation or read from the project file.
 */
namespace DDTool.Domain.MonitoringDevice.K6PM
{
    public partial class K6pm : MonitoringDeviceBase
    {
        /// <summary>
        /// For the project file.
        /// </summary>
        public K6pm()
        {
        }

        public K6pm(K6pmModels model)
        {
            Model = model;
        }

        public K6pmModels Model { get; set; }

        /// <summary>
        /// The name is the same whatever Model holds.
        /// </summary>
        public override string ModelName => "K6PM-TH";
    }
}
