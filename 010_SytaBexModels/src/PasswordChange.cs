/*
 * Old and new password strings, held as public fields.
 */
namespace SytaBex.Models
{
    public class PasswordChange
    {

        public string OldPassword;
        public string NewPassword;

    }
}
