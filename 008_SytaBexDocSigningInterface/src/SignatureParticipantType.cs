/*
 * Enumerates the roles a participant can hold; Signer, the first member, is the default value.
 */
namespace SytaBex.DocSigningInterface
{
    public enum SignatureParticipantType
    {
        Signer, Approver, Editor, Observer, Owner, Witness, Notary
    }
}
