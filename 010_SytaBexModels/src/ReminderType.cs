/*
 * Reminder kinds; None is 0, the default for an unset value.
 */
namespace SytaBex.Models;

public enum ReminderType
{
    None = 0,
    Call = 1,
    Email = 2,
    Meeting = 3,
    ContractReview = 4,
    Followup = 5,
    ToDo = 6,
    Appointment = 7,
    Standard = 8
}
