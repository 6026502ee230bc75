namespace DDTool.Application.ReferenceRegistanceRegistrationService
{
    public interface IReferenceRegistanceRegistrationService
    {
    }
}
