/*
 * Hands out ILogger instances from one process-wide factory installed with
 * SetCurrentLoggerFactory. Every GetLogger overload ends in the string version, which returns a
 * NoOpLogger when no factory is set or CreateLogger throws.
 */
using System;
using System.Diagnostics;
using Microsoft.Extensions.Logging;

namespace SytaBex.ClientAPI.Logging
{
    internal static class LogProvider
    {
        private static ILoggerFactory _loggerFactory;

        public static void SetCurrentLoggerFactory(ILoggerFactory loggerFactory)
        {
            // A volatile write, so a factory set on one thread is visible to readers on other
            // threads without a lock.
            System.Threading.Volatile.Write(ref _loggerFactory, loggerFactory);
        }

        public static ILogger GetLogger(string name)
        {
            try
            {
                return _loggerFactory?.CreateLogger(name) ?? new NoOpLogger();
            }
            catch (Exception)
            {
                return new NoOpLogger();
            }
        }

        public static ILogger For<T>()
        {
            return GetLogger(typeof(T));
        }

        public static ILogger GetCurrentClassLogger()
        {
            // Frame 1 is the method that called this one, so the logger is named after that
            // method's declaring type.
            return GetLogger(new StackFrame(1, false).GetMethod().DeclaringType);
        }

        public static ILogger GetLogger(Type type)
        {
            return GetLogger(type.FullName);
        }
    }
}
