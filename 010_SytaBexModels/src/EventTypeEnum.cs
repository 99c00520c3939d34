namespace SytaBex.Models;

/// <summary>
/// Unknown is 0, so an unset or default field reads as Unknown.
/// </summary>
public enum EventTypeEnum
{
    Unknown = 0,
    CreateQuote = 1,
    ConvertLead = 2,
    AuthorisationRequest = 3,
    AuthorisationApprove = 4,
    AuthorisationDeny = 5,
    SaveVersion = 6,
    SavePDF = 7,
    PrintQuote = 8,
    EmailQuote = 9,
    Memo = 10,
    StatusChange = 11
}
