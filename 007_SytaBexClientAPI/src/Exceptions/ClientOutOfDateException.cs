/*
 * Message-only exception with no extra data, outside the API communication hierarchy.
 */
using System;

namespace SytaBex.ClientAPI.Exceptions
{
    public class ClientOutOfDateException : Exception
    {
        public ClientOutOfDateException() { }
        public ClientOutOfDateException(string message) : base(message) { }
    }
}
