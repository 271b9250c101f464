using System.IO;
using System.Linq;
using Lleap.Common.Logger.Enums;
using Lleap.Common.Logger.Models;
using Lleap.Common.Logger.Utils;
using Lleap.Common.Logger.Utils.Hooks;
using Serilog;
using Serilog.Configuration;
using Serilog.Sinks.File;

namespace Lleap.Common.Logger
{
    /// <summary>
    /// Builds a Serilog logger that writes one JSON line per entry to the configured file.
    /// </summary>
    public static class LoggerFactory
    {
        public static ILogger Logger(Configuration configuration)
        {
            Directory.CreateDirectory(configuration.LoggingDirectory);
            if (configuration.OverwriteLog)
                File.Delete(configuration.CompleteLoggingFilePath);
            if (configuration.EnableAutoCleanUp && configuration.FileRetentionCount != null)
                CleanUp(configuration);

            FileLifecycleHooks hooks = configuration.Hooks.Contains(HookType.ENCRYPTION_HOOK) ? new StreamEncryptionHook() : null;
            if (configuration.Hooks.Contains(HookType.HEADER_HOOK))
                hooks = new HeaderHook(configuration, hooks);

            // No rolling interval, so the first file keeps the configured name exactly.
            void WriteToFile(LoggerSinkConfiguration sink) => sink.File(new LogEntryFormatter(), configuration.CompleteLoggingFilePath,
                fileSizeLimitBytes: configuration.EnableRollingLogsBySize ? configuration.RollingLogsFileSizeLimitInBytes : null,
                rollOnFileSizeLimit: configuration.EnableRollingLogsBySize,
                retainedFileCountLimit: configuration.EnableAutoCleanUp ? configuration.FileRetentionCount : null,
                hooks: hooks);

            var loggerConfiguration = new LoggerConfiguration().MinimumLevel.Is(configuration.Level.SerilogLoggingLevel());
            if (configuration.EnableAsyncLogging)
                loggerConfiguration.WriteTo.Async(WriteToFile, blockWhenFull: true);
            else
                WriteToFile(loggerConfiguration.WriteTo);

            return new FileLogger(configuration, loggerConfiguration.CreateLogger());
        }

        /// <summary>
        /// Deletes the oldest files of the logging folder, so that with the configured file it
        /// keeps at most FileRetentionCount, whatever run wrote them.
        /// </summary>
        private static void CleanUp(Configuration configuration)
        {
            var oldFiles = new DirectoryInfo(configuration.LoggingDirectory).GetFiles()
                .Where(file => file.FullName != Path.GetFullPath(configuration.CompleteLoggingFilePath))
                .OrderByDescending(file => file.LastWriteTimeUtc)
                .Skip(configuration.FileRetentionCount.Value - 1);
            foreach (var file in oldFiles)
            {
                try
                {
                    file.Delete();
                }
                catch (IOException)
                {
                    // A file still held open by another process stays.
                }
            }
        }
    }
}
