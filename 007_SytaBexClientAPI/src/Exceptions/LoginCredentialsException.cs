/*
 * Message-only exception with no extra data, outside the API communication hierarchy.
 */
using System;

namespace SytaBex.ClientAPI.Exceptions
{
    public class LoginCredentialsException : Exception
    {
        public LoginCredentialsException(){ }

        public LoginCredentialsException(string message) : base(message){ }
    }
}
