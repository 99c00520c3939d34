/*
 * An ILogger that drops everything: IsEnabled is false for every level, Log has an empty body, and
 * BeginScope returns null.
 */
using System;
using Microsoft.Extensions.Logging;

namespace SytaBex.ClientAPI.Logging
{
    internal class NoOpLogger : ILogger
    {
        public IDisposable BeginScope<TState>(TState state)
        {
            // A using block around this scope still works, because C# skips Dispose on a null
            // resource.
            return null;
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            return false;
        }

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
        }
    }
}
