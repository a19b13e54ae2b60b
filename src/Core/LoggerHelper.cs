/*
 * ITraceLogger extensions that build one error line and pass it to Error. The Handle methods
 * append a fixed explanation and route through LogExceptionWithMessage, so the line reads message,
 * explanation, then the exception's message, separated by spaces.
 */
using System;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.MessageBus.Interfaces;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Core
{
    internal static class LoggerHelper
    {
        public static void LogExceptionWithErrorCode(
            this ITraceLogger traceLogger,
            Exception exception,
            ErrorCode error)
        {
            // The registered error message comes first, then the exception's own message.
            traceLogger.Error($"{error.Message} {exception.Message}");
        }

        public static void HandleBadStoredModel(this ITraceLogger traceLogger, Exception exception, string logMessage)
        {
            var logMessageWithClarifyingInfo = $"{logMessage} Bad stored database structure, consider clearing the database.";
            traceLogger.LogExceptionWithMessage(exception, logMessageWithClarifyingInfo);
        }

        public static void LogExceptionWithMessage(
            this ITraceLogger traceLogger,
            Exception exception,
            string logMessage)
        {
            traceLogger.Error($"{logMessage} {exception.Message}");
        }

        public static void HandleInvalidQueryAndFilter(
            this ITraceLogger traceLogger,
            ArgumentNullException exception,
            string logMessage)
        {
            // Accepts only ArgumentNullException, so other exception types need another helper.
            var logMessageWithClarifyingInfo = $"{logMessage} Query and filter must not be empty.";
            traceLogger.LogExceptionWithMessage(exception, logMessageWithClarifyingInfo);
        }

        public static void LogErrorCode(
            this ITraceLogger traceLogger,
            ErrorCode error)
        {
            // A null message is logged as an empty string rather than passed as null.
            traceLogger.Error(error.Message ?? "");
        }
    }
}
