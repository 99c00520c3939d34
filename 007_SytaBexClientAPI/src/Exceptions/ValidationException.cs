/*
 * API communication exception with only a parameterless constructor, so no message or path.
 */
namespace SytaBex.ClientAPI.Exceptions
{
    public class ValidationException : APICommunicationException
    {
        public ValidationException() { }
    }
}
