using System.Xml.Serialization;

namespace DDTool.Application.FeaturesPicking
{
    /// <summary>
    /// The features of the analysis results picked for a machine-and-device pair.
    /// </summary>
    public class FeaturesPickingInfo
    {
        /// <summary>
        /// Key: the Id of an abnormal condition; value: the positions of the picked features among
        /// the selected results of that condition.
        /// </summary>
        [XmlIgnore]
        public Dictionary<Guid, List<int>>? PickedFeatureAnalysisIndexesWithAbnormalId { get; set; }

        /// <summary>
        /// The dictionary as the project file keeps it.
        /// </summary>
        [XmlArray(nameof(PickedFeatureAnalysisIndexesWithAbnormalId))]
        public PickedFeatureAnalysisIndexes[]? StoredPickedFeatureAnalysisIndexes
        {
            get => PickedFeatureAnalysisIndexesWithAbnormalId?.Select(p => new PickedFeatureAnalysisIndexes { AbnormalConditionId = p.Key, Indexes = p.Value }).ToArray();
            set => PickedFeatureAnalysisIndexesWithAbnormalId = value?.ToDictionary(p => p.AbnormalConditionId, p => p.Indexes);
        }
    }

    /// <summary>
    /// One entry of FeaturesPickingInfo.PickedFeatureAnalysisIndexesWithAbnormalId.
    /// </summary>
    public class PickedFeatureAnalysisIndexes
    {
        public Guid AbnormalConditionId { get; set; }

        public List<int> Indexes { get; set; } = [];
    }
}
