/*
 * Holds one participant of a signature request as a bindable object. Every property except
 * CustomData stores its value through SetValueIfChanged under its own name, while CustomData is a
 * plain auto-property. RequestSignatureFormViewModel builds instances from the quote's user and
 * client, giving the owner SignOrder 1 and the client 2. It also adds blank instances for the user
 * to complete.
 */
namespace Quoter.DigitalSigning;

using SytaBex.DocSigningInterface;

public class SignatureParticipant : ViewModel, ISignatureParticipant
{
    private int _SignOrder;
    public int SignOrder{
        get => _SignOrder;
        set => this.SetValueIfChanged(ref _SignOrder, value, nameof(SignOrder));
    }

    private string _firstName;
    public string FirstName { 
        get => _firstName;
        set => this.SetValueIfChanged(ref _firstName, value, nameof(this.FirstName));
    }

    private string _lastName;
    public string LastName
    {
        get => _lastName;
        set => this.SetValueIfChanged(ref _lastName, value, nameof(this.LastName));
    }

    private string _email;
    public string Email
    {
        get => _email;
        set => this.SetValueIfChanged(ref _email, value, nameof(this.Email));
    }

    private string _phone;
    public string Phone
    { 
        get => _phone;
        set => this.SetValueIfChanged(ref _phone, value, nameof(this.Phone));
    }

    private bool _sendEmail;
    public bool SendEmail
    { 
        get => _sendEmail;
        set => this.SetValueIfChanged(ref _sendEmail, value, nameof(this.SendEmail));
    }

    private SignatureParticipantType _participantType;
    public SignatureParticipantType ParticipantType
    {
        get => _participantType;
        set => this.SetValueIfChanged(ref _participantType, value, nameof(this.ParticipantType));
    }

    public string CustomData { get; set; }
}
