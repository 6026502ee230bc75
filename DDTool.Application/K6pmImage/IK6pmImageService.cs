namespace DDTool.Application.K6pmImage
{
    public interface IK6pmImageService
    {
    }
}
