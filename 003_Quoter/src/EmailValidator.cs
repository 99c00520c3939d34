using System.Globalization;
using System.Net.Mail;
using System.Windows.Controls;

namespace Quoter
{
    /// <summary>
    /// Accepts one e-mail address, or several separated by ';' or ','; an empty value passes (the
    /// Mandatory check decides whether one is needed).
    /// </summary>
    public class EmailValidator : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string text = value as string;
            if (string.IsNullOrWhiteSpace(text))
                return ValidationResult.ValidResult;

            foreach (string address in text.Split(new[] { ';', ',' }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                string trimmed = address.Trim();
                if (!MailAddress.TryCreate(trimmed, out MailAddress parsed) || parsed.Address != trimmed)
                    return new ValidationResult(false, $"\"{trimmed}\" is not a valid email address.");
            }
            return ValidationResult.ValidResult;
        }
    }
}
