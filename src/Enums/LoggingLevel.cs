/*
 * Turns the library's own logging levels into Serilog levels. Values outside the four members
 * throw.
 */
using Serilog.Events;

namespace Lleap.Common.Logger.Enums;

public static class LoggingLevelExtension
{
    public static LogEventLevel SerilogLoggingLevel(this LoggingLevel level) => 
        level switch
        {
            LoggingLevel.DEBUG => LogEventLevel.Debug,
            LoggingLevel.ERROR => LogEventLevel.Error,
            LoggingLevel.INFO => LogEventLevel.Information,
            LoggingLevel.WARN => LogEventLevel.Warning,
            _ => throw new Exception("Unknown Logging Level"),
        };
}

/// <summary>
/// ERROR (1) comes before INFO (2), so the numeric values don't rank severity. Convert first when
/// comparing.
/// </summary>
public enum LoggingLevel
{
    DEBUG,
    ERROR,
    INFO,
    WARN
}
