// The e-communication host's contract: filter on a message flag (None: either; Present: set; Absent: not set).
namespace ECommunication.Mailboxes
{
    public enum AttachmentFilteringEnum
    {
        None,
        Present,
        Absent
    }
}
