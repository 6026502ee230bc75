using DDTool.Application.FeaturesAnalysis;
using DDTool.Application.MachineConditionData;

namespace DDTool.Application.Machine
{
    public partial class AbnormalCondition
    {
        public AbnormalDataClassifications AbnormalDataClassification { get; set; }

        public FeaturesAnalysisResults FeaturesAnalysisResults { get; set; } = new();

        /// <summary>
        /// The capture of the machine in this abnormal condition.
        /// </summary>
        public MachineConditionDataSet? Data { get; set; }

        /// <summary>
        /// The minimum values memorized in the device, one per feature of the device's wiring method.
        /// </summary>
        public List<double>? MinValues { get; set; }

        /// <summary>
        /// The maximum values memorized in the device, as MinValues.
        /// </summary>
        public List<double>? MaxValues { get; set; }

        /// <summary>
        /// The features of the application setting file, each with its minimum and maximum value.
        /// </summary>
        public List<FeaturesData>? ApplicationSettingFileData { get; set; }

        public bool IsAbnormalMachineConditionDataRegistered => Data != null;

        /// <summary>
        /// Whether the abnormal data of the current classification is registered.
        /// </summary>
        public bool IsAbnormalDataRegistered => AbnormalDataClassification switch
        {
            AbnormalDataClassifications.MachineCondition => Data != null,
            AbnormalDataClassifications.ChannelValue => MinValues?.Any() == true && MaxValues?.Any() == true,
            _ => ApplicationSettingFileData != null,
        };
    }
}
