namespace SytaBex.DocSigningInterface
{
    /// <summary>
    /// One party to a signature request; SignOrder sets the order of signing.
    /// </summary>
    public interface ISignatureParticipant
    {
        int SignOrder { get; set; }
        string FirstName { get; set; }
        string LastName { get; set; }
        string Email { get; set; }
        string Phone { get; set; }
        bool SendEmail { get; set; }
        SignatureParticipantType ParticipantType { get; set; }
        string CustomData { get; set; }
    }
}
