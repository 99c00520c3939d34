/*
 * Reset code and new password, held as public fields.
 */
namespace SytaBex.Models
{
    public class PasswordReset
    {
        public string ResetCode;
        public string NewPassword;
    }
}
