/*
 * Adds error-collecting helpers that work on a null receiver: each creates a
 * ModelValidationException when given null, adds the error and returns the instance. Callers must
 * keep the result, e.g. errors = errors.AppendArgumentException("Name is required", "name"), then
 * throw only if errors is not null.
 */
using System;

namespace SytaBex.Models.Exceptions
{
    public static class ModelValidationExceptionExtensions
    {
        public static ModelValidationException Append(this ModelValidationException exception, Exception innerException)
        {
            if (exception == null) exception = new ModelValidationException();
            exception.AddException(innerException);
            return exception;
        }

        public static ModelValidationException AppendArgumentException(this ModelValidationException exception, string message, string paramName)
        {
            if (exception == null) exception = new ModelValidationException();
            exception.AddException(new ArgumentException(message, paramName));
            return exception;
        }
    }
}
