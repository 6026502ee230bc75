namespace DDTool.Application.FeaturesAnalysis
{
    public interface IFeaturesAnalysisService
    {
    }
}
