/*
 * Wraps a Serilog logger behind ILogger. Each level method passes to Write, which checks the level
 * first. For enabled levels it builds a fresh LogEntry from the message, caller, data and
 * configuration, and hands its string form to Serilog as the single property LogEntry. NewEntry is
 * static, and HeaderHook calls it too, so that a header carries the same source and session as
 * ordinary entries without a logger.
 */
using System;
using Lleap.Common.Logger.Models;
using Serilog.Events;

namespace Lleap.Common.Logger
{
    /// <summary>
    /// An ILogger over a Serilog logger: each call becomes one LogEntry of the configured source and
    /// session.
    /// </summary>
    internal class FileLogger : ILogger
    {
        /// <summary>
        /// Owned by this class: Dispose passes straight to it, so after Dispose no method here may
        /// be called.
        /// </summary>
        private readonly Serilog.Core.Logger logger;

        public Configuration Config { get; }

        public FileLogger(Configuration configuration, Serilog.Core.Logger logger)
        {
            Config = configuration;
            this.logger = logger;
        }

        /// <summary>
        /// These defaults are never used by callers going through ILogger, whose CallerMemberName
        /// attribute fills callerName; a caller holding a FileLogger directly gets an empty name
        /// instead.
        /// </summary>
        public void Debug(string message, Exception exception = null, object data = null, string callerName = "") =>
            Write(LogEventLevel.Debug, message, exception, data, callerName);

        public void Info(string message, Exception exception = null, object data = null, string callerName = "") =>
            Write(LogEventLevel.Information, message, exception, data, callerName);

        public void Warn(string message, Exception exception = null, object data = null, string callerName = "") =>
            Write(LogEventLevel.Warning, message, exception, data, callerName);

        public void Error(string message, Exception exception = null, object data = null, string callerName = "") =>
            Write(LogEventLevel.Error, message, exception, data, callerName);

        public void Dispose() => logger.Dispose();

        /// <summary>
        /// A new entry, with its own Id, of the configuration's application and session.
        /// </summary>
        internal static LogEntry NewEntry(Configuration configuration, string subject, string callerName, object data) =>
            new LogEntry
            {
                SpecVersion = "1.0",
                Source = configuration.ApplicationName,
                Subject = subject,
                Id = Guid.NewGuid().ToString(),
                DataContentType = "application/json",
                SessionId = configuration.SessionId,
                CallerName = callerName,
                Data = data,
            };

        private void Write(LogEventLevel level, string message, Exception exception, object data, string callerName)
        {
            // Checking the level first skips the Guid and the string for entries that would be
            // dropped. LogEntryFormatter reads the template's one property, LogEntry, back as a
            // string.
            if (logger.IsEnabled(level))
                logger.Write(level, exception, "{LogEntry}", NewEntry(Config, message, callerName, data).ToString());
        }
    }
}
