/*
 * Message-only exception with no extra data, outside the API communication hierarchy.
 */
using System;

namespace SytaBex.ClientAPI.Exceptions
{
    public class ServerLicenseException : Exception
    {
        public ServerLicenseException() { }
        public ServerLicenseException(string message) : base(message) { }
    }
}
