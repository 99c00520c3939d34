/*
 * Event kinds in a document signing lifecycle, Info through Abandoned.
 */
namespace SytaBex.Models.DocumentSigning;

public enum DocumentSigningEventType
{
    Info = 0,
    Created = 1,
    Sent = 2,
    Signed = 3,
    Updated = 4,
    Completed = 5,
    Error = 6,
    Abandoned = 7
}
