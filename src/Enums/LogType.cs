/*
 * Lists the categories of logs that can be gathered and maps each category to a fresh collector.
 * Every call to LogCollector builds a new instance, so callers don't share collector state. A
 * value with no matching arm gives null instead of throwing, so callers must check for null.
 */
using Lleap.Common.Logger.LogCollector;
using Lleap.Common.Logger.LogCollector.LogCollectors;

namespace Lleap.Common.Logger.Enums;

public enum LogType
{
    CLIENT,
    SERVER,
    EVENT,
    INSTALLATION,
    MDT,
    LICENSE,
    PROCESS_INFO,
    OS_INFO,
    SYSTEM_INFO,
}

internal static class LogTypeExtension
{
    internal static ILogCollector? LogCollector(this LogType logType) =>
        logType switch
        {
            LogType.CLIENT => new ClientLogCollector(),
            LogType.SERVER => new ServerLogCollector(),
            LogType.EVENT => new EventLogCollector(),
            LogType.INSTALLATION => new InstallationLogCollector(),
            LogType.MDT => new MDTLogCollector(),
            LogType.LICENSE => new LicenseLogCollector(),
            LogType.PROCESS_INFO => new ProcessInfoLogCollector(),
            LogType.OS_INFO => new OSInfoLogCollector(),
            LogType.SYSTEM_INFO => new SystemInfoLogCollector(),
            _ => UnknownLogType(logType)
        };

    /// <summary>
    /// Reached only for a value outside the declared members, such as a cast integer like
    /// (LogType)42. The warning is skipped when Logger is null.
    /// </summary>
    private static ILogCollector? UnknownLogType(LogType logType)
    {
        LogCollectorService.Logger?.Warn($"Unknown LogType: {logType}");
        return null;
    }
}
