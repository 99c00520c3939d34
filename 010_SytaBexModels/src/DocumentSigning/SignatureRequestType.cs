/*
 * Actions a signature request can ask for; None is 0.
 */
namespace SytaBex.Models.DocumentSigning;

public enum SignatureRequestType
{
    None = 0,
    Create = 1,
    Send = 2,
    Cancel = 3,
    Reminder = 4,
    Update = 5,
    Status = 6
}
