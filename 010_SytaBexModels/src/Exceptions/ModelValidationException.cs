/*
 * Collects any number of validation errors in one exception. Errors come from the message
 * constructor or AddException and are exposed in insertion order by InnerExceptions. Message
 * ignores the base message and joins the errors' messages line by line, so with no errors it is
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SytaBex.Models.Exceptions
{
    public class ModelValidationException : Exception
    {
        private List<Exception> _exceptions = new List<Exception>();

        public ModelValidationException()
        {
        }

        public ModelValidationException(string exceptionMessage)
        {
            _exceptions.Add(new Exception(exceptionMessage));
        }

        public void AddException(Exception exception)
        {
            _exceptions.Add(exception);
        }

        public override string Message
        {
            get
            {
                // For errors "A" and "B" the result is "A", newline, "B", newline; the last line
                // also ends in Environment.NewLine.
                var builder = new StringBuilder();
                foreach (var exception in _exceptions)
                {
                    builder.AppendLine(exception.Message);
                }
                return builder.ToString();
            }
        }

        public override string ToString()
        {
            return Message;
        }

        public IEnumerable<Exception> InnerExceptions => _exceptions;
    }
}
