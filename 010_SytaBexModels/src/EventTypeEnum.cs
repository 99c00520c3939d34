/*
 * Event kinds with fixed numbers: Unknown is 0, quote and authorisation events follow, and the
 * MY_QUOTE_ values take 12 to 17.
 */
namespace SytaBex.Models;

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
    StatusChange = 11,
    MY_QUOTE_NEW = 12,
    MY_QUOTE_ACCEPT = 13,
    MY_QUOTE_REQUOTE = 14,
    MY_QUOTE_EXPIRE = 15,
    MY_QUOTE_DECLINE = 16,
    MY_QUOTE_STATE = 17
}
