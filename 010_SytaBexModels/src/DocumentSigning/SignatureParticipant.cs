/*
 * Describes one participant in a signature request: name and contact details, SignOrder position,
 * an email flag, type and custom data.
 */
namespace SytaBex.Models.DocumentSigning
{
    public class SignatureParticipant
    {
        public int SignOrder { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public bool SendEmail { get; set; }
        public SignatureParticipantType ParticipantType { get; set; }
        public string CustomData { get; set; }
    }
}
