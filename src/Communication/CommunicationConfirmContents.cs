/*
 * Names the outcomes shown when confirming communication: completed, canceled, or still canceling.
 */
namespace DDTool.UI.Communication
{
    internal enum CommunicationConfirmContents
    {
        Completed = 0,

        Canceled = 1,

        Canceling = 2,
    }
}
