/*
 * Argument guards callable as extension methods; each throws when its check fails and otherwise
 * returns without effect.
 */
namespace SytaBex.ClientAPI.Exceptions;

/// <summary>
/// Replacements for ArgumentNullExceptions and ArgumentOutOfRangeExceptions for
/// use with older versions of .net
/// </summary>
public static class ExceptionExtensions
{
    public static void ThrowIfNull(this object argument,
        string argumentName, 
        string? message = null)
    {
        if (argument is null)
        {
            // The single-string ArgumentNullException constructor takes a parameter name, so a
            // custom message ends up as ParamName rather than as the message text. Value types
            // boxed to object are never null and never throw here.
            throw new ArgumentNullException(message ?? argumentName);
        }
    }

    public static void ThrowIfEmpty(this string argument,
        string argumentName,
        string? message = null)
    {
        if(string.IsNullOrEmpty(argument))
        {
            // The single-string ArgumentException constructor takes a message, so without a custom
            // message the exception text is just the argument name, and ParamName stays null.
            throw new ArgumentException(message ?? argumentName);
        }
    }

    public static void ThrowIfWhitespace(this string argument,
        string argumentName,
        string ?message = null)
    {
        if (string.IsNullOrWhiteSpace(argument))
        {
            // Null and empty strings are rejected as well, since IsNullOrWhiteSpace covers both.
            throw new ArgumentException(message ?? argumentName);
        }
    }
}
