/*
 * Roles a participant can hold in a document signature.
 */
namespace SytaBex.Models.DocumentSigning;

public enum SignatureParticipantType
{
    Signer = 0,
    Approver = 1,
    Editor = 2,
    Observer = 3,
    Owner = 4,
    Witness = 5,
    Notary = 6,
}
