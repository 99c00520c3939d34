/*
 * Short-named ILogger extension methods, two per level from Trace to Critical, that forward to the
 * matching Microsoft.Extensions.Logging LogX call unchanged.
 */
using System;
using Microsoft.Extensions.Logging;

namespace SytaBex.ClientAPI.Logging
{
    internal static class LoggingExtensions
    {
        /// <summary>
        /// The message is a template whose placeholders are filled from args in order, e.g.
        /// ("Loaded {Count} rows", 3) logs "Loaded 3 rows".
        /// </summary>
        internal static void Debug(this ILogger logger, string message, params object[] args)
        {
            logger.LogDebug(message, args);
        }

        /// <summary>
        /// The exception goes in its own argument rather than the text, so providers can record its
        /// type and stack alongside the formatted message.
        /// </summary>
        internal static void Debug(this ILogger logger, Exception exception, string message, params object[] args)
        {
            logger.LogDebug(exception, message, args);
        }

        internal static void Trace(this ILogger logger, string message, params object[] args)
        {
            logger.LogTrace(message, args);
        }

        internal static void Trace(this ILogger logger, Exception exception, string message, params object[] args)
        {
            logger.LogTrace(exception, message, args);
        }

        /// <summary>
        /// Info writes at LogLevel.Information; only the method name is shortened from the
        /// library's.
        /// </summary>
        internal static void Info(this ILogger logger, string message, params object[] args)
        {
            logger.LogInformation(message, args);
        }

        internal static void Info(this ILogger logger, Exception exception, string message, params object[] args)
        {
            logger.LogInformation(exception, message, args);
        }

        internal static void Error(this ILogger logger, string message, params object[] args)
        {
            logger.LogError(message, args);
        }

        internal static void Error(this ILogger logger, Exception exception, string message, params object[] args)
        {
            logger.LogError(exception, message, args);
        }

        internal static void Critical(this ILogger logger, string message, params object[] args)
        {
            logger.LogCritical(message, args);
        }

        internal static void Critical(this ILogger logger, Exception exception, string message, params object[] args)
        {
            logger.LogCritical(exception, message, args);
        }

        /// <summary>
        /// Warning writes at LogLevel.Warning, between Information and Error.
        /// </summary>
        internal static void Warning(this ILogger logger, string message, params object[] args)
        {
            logger.LogWarning(message, args);
        }

        internal static void Warning(this ILogger logger, Exception exception, string message, params object[] args)
        {
            logger.LogWarning(exception, message, args);
        }
    }
}
