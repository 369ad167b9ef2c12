using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using System;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure
{
    /// <summary>
    /// Extension methods that write errors to the trace log, appending the exception message after
    /// the formatted text.
    /// </summary>
    internal static class LoggerHelper
    {
        /// <summary>
        /// Logs out provided exception along with ErrorMessageFormat of ErrorCode.
        /// </summary>
        /// <param name="traceLogger">Trace logger instance<see cref="ITraceLogger"/></param>
        /// <param name="exception">The exception that was thrown</param>
        /// <param name="error">The error code</param>
        /// <param name="args">Objects that are used in the string format</param>
        public static void LogExceptionWithErrorCode(this ITraceLogger traceLogger, Exception exception, ErrorCode error, params string[] args)
        {
            // The error message is a format string; too few args for its placeholders, e.g. "{0}"
            // with none, makes string.Format throw FormatException.
            var message = string.Format(error.Message, args);
            traceLogger.Error(message + " " + exception.Message);
        }

        /// <summary>
        /// Logs out provided exception and message for bad stored model and consider clearing database.
        /// </summary>
        /// <param name="traceLogger">Trace logger instance<see cref="ITraceLogger"/></param>
        /// <param name="exception">The exception that was thrown</param>
        /// <param name="logMessage">The specified message</param>
        public static void HandleBadStoredModel(this ITraceLogger traceLogger, Exception exception, string logMessage)
        {
            // The suffix is appended after the caller's message, so logMessage should end with
            // punctuation to read cleanly.
            var message = logMessage + " Bad stored database structure, consider clearing the database.";
            LogExceptionWithMessage(traceLogger, exception, message);
        }

        /// <summary>
        /// Logs out provided exception and message.
        /// </summary>
        /// <param name="traceLogger">Trace logger instance<see cref="ITraceLogger"/></param>
        /// <param name="exception">The exception that was thrown</param>
        /// <param name="logMessage">The specified message</param>
        /// <param name="args">Objects that are used in the string format</param>
        public static void LogExceptionWithMessage(this ITraceLogger traceLogger, Exception exception, string logMessage, params string[] args)
        {
            // logMessage is always run through string.Format, so literal braces in it must be
            // doubled even when no args are passed.
            var message = string.Format(logMessage, args);
            traceLogger.Error(message + " " + exception.Message);
        }

        /// <summary>
        /// Logs an error message with the error code message.
        /// </summary>
        /// <param name="traceLogger">Trace logger instance<see cref="ITraceLogger"/></param>
        /// <param name="error">Error to format and log.</param>
        /// <param name="args">Objects that are used in the string format.</param>
        public static void LogErrorCode(this ITraceLogger traceLogger, ErrorCode error, params string[] args)
        {
            // Formatting is left to the logger here instead of string.Format, and the exception
            // message is not included.
            traceLogger.Error(error.Message, args);
        }
    }
}
