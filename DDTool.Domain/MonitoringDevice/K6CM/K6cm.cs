/*
 * A K6CM device with its model, which is given at creation or read from the project file.
 */
namespace DDTool.Domain.MonitoringDevice.K6CM
{
    public partial class K6cm : MonitoringDeviceBase
    {
        /// <summary>
        /// For the project file.
        /// </summary>
        public K6cm()
        {
        }

        public K6cm(K6cmModels model)
        {
            Model = model;
        }

        public K6cmModels Model { get; set; }

        /// <summary>
        /// The name is the same whatever Model holds.
        /// </summary>
        public override string ModelName => "K6CM-CI2";
    }
}
