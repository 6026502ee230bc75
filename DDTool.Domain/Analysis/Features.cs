using System.Xml.Serialization;
using DDTool.Domain.MonitoringDevice.K7DD;

namespace DDTool.Domain.Analysis
{
    /// <summary>
    /// A feature with value equality: two features are equal when they are of the same class and
    /// all their stored properties are equal. The project file keeps it as its own class.
    /// </summary>
    [XmlInclude(typeof(K7ddFeatures))]
    public record Features : IFeatures
    {
        public Symbol Symbol { get; set; } = new();

        /// <summary>
        /// The text of FeaturesResources named by the symbol's body, or the body itself when there is
        /// no such text.
        /// </summary>
        [XmlIgnore]
        public virtual string Name => Properties.FeaturesResources.ResourceManager.GetString(Symbol.Body) ?? Symbol.Body;
    }
}
