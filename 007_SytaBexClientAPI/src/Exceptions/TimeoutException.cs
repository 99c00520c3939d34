/*
 * Exception for a request that exceeded its timeout, recording the resource and the timeout span.
 * Its simple name matches System.TimeoutException, so code that imports both namespaces must
 * qualify it.
 */
using System;

namespace SytaBex.ClientAPI.Exceptions
{
    public class TimeoutException : Exception
    {
        /// <summary>
        /// Leaves RequestedResource null and RequestTimeout at zero.
        /// </summary>
        public TimeoutException(string message) : base(message) { }

        public TimeoutException(string message, string requestedResource, TimeSpan requestTimeout, Exception innerException) : base(message, innerException)
        {
            RequestedResource = requestedResource;
            RequestTimeout = requestTimeout;
        }

        public string RequestedResource { get; }
        public TimeSpan RequestTimeout { get; }
    }
}
