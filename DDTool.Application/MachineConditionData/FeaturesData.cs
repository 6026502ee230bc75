using DDTool.Domain.Analysis;

namespace DDTool.Application.MachineConditionData
{
    /// <summary>
    /// The values of one feature.
    /// </summary>
    public class FeaturesData
    {
        /// <summary>
        /// For the project file.
        /// </summary>
        public FeaturesData()
        {
        }

        public FeaturesData(Features features, List<double> values)
        {
            Features = features;
            Values = values;
        }

        public Features Features { get; set; } = new();

        public List<double> Values { get; set; } = [];
    }
}
