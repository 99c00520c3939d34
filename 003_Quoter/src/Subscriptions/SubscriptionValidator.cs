using System.ComponentModel.DataAnnotations;

namespace Quoter.Subscriptions
{
    /// <summary>
    /// Class that performs validation on subscription objects.
    /// </summary>
    public class SubscriptionValidator
    {
        /// <summary>
        /// Validator for url items.
        /// </summary>
        public static ValidationResult ValidateSubscriptionUrl(string destinationUri, ValidationContext context)
        {
            // Only absolute, well-formed URIs pass, so null, relative paths and bare host names
            // are rejected. The error is tied to the member name so the form marks the right
            // field.
            if (destinationUri == null || !Uri.IsWellFormedUriString(destinationUri ?? string.Empty, UriKind.Absolute))
                return new ValidationResult("URL is not valid.", new string[] { context.MemberName });

            return ValidationResult.Success;
        }
    }
}
