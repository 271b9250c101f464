/*
 * Holds the logger's settings, built either from explicit constructor arguments or from
 * "Logger:"-prefixed keys in a NameValueCollection such as app settings. The settings-based
 * constructor runs each raw string through ParseOrDefault, so a missing or unparseable value falls
 * back to that constructor's own default. Those defaults differ from the argument defaults for
 * Level, ApplicationName and ApplicationVersion. Paths are derived on each read: LogLocation plus
 * ApplicationName gives the folder, and adding FileName gives the file.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Lleap.Common.Logger.Enums;

namespace Lleap.Common.Logger.Models
{
    public class Configuration
    {
        /// <summary>
        /// Both constructors assign every one of these properties, so these initializers never
        /// survive construction and the constructor defaults are the ones that count.
        /// </summary>
        public string ApplicationName { get; private set; } = "LLEAP";
        public string ApplicationVersion { get; private set; } = string.Empty;

        /// <summary>
        /// LogLocation, then ApplicationName, then FileName, e.g. %TEMP%\Zalrevel
        /// Simulation\Logs\LLEAP\Log-….json.
        /// </summary>
        public string CompleteLoggingFilePath => Path.Combine(LoggingDirectory, FileName);
        public string LoggingDirectory => Path.Combine(LogLocation, ApplicationName);
        public string LogLocation { get; private set; } = Path.Combine(Path.GetTempPath(), "Zalrevel Simulation", "Logs");
        public LoggingLevel Level { get; private set; } = LoggingLevel.DEBUG;
        public bool EnableAutoCleanUp { get; private set; } = true;
        public int? FileRetentionCount { get; private set; }
        public bool EnableRollingLogsBySize { get; private set; }
        public long RollingLogsFileSizeLimitInMB { get; private set; }
        public bool EnableAsyncLogging { get; private set; }

        public IEnumerable<HookType> Hooks { get; set; }

        public string SessionId { get; private set; }
        public bool OverwriteLog { get; private set; }

        public string FileName { get; private set; }
        internal long RollingLogsFileSizeLimitInBytes => Constants.GET_BYTES_FROM_MB(RollingLogsFileSizeLimitInMB);

        public Configuration(string applicationName = "LLEAP", string applicationVersion = "",
            LoggingLevel level = LoggingLevel.DEBUG, bool enableAutoCleanUp = true, int fileRetentionCount = 100,
            bool enableRollingLogsBySize = true, long rollingLogsFileSizeLimitInMB = 5, bool enableAsyncLogging = false, bool overwriteLog = false,
            IEnumerable<HookType> hooks = default, string logLocation = default, string sessionId = default, string fileName = default)
        {
            this.ApplicationName = applicationName;
            this.ApplicationVersion = applicationVersion;
            // A null location gets the same temp-based path as the initializer.
            this.LogLocation = logLocation ?? Path.Combine(Path.GetTempPath(), "Zalrevel Simulation", "Logs");
            this.Level = level;
            this.EnableAutoCleanUp = enableAutoCleanUp;
            this.FileRetentionCount = fileRetentionCount;
            this.EnableRollingLogsBySize = enableRollingLogsBySize;
            this.RollingLogsFileSizeLimitInMB = rollingLogsFileSizeLimitInMB;
            this.EnableAsyncLogging = enableAsyncLogging;
            this.Hooks = hooks ?? new List<HookType>();
            // Without a given sessionId each instance gets a fresh GUID, so two configurations
            // built in one process differ unless one is passed in.
            this.SessionId = sessionId ?? Guid.NewGuid().ToString();
            this.OverwriteLog = overwriteLog;
            // In this custom format 'T' and 'Z' are copied literally and "zz" is the signed
            // two-digit hour offset, giving Log-, the local date, T, the time to the second, Z, an
            // offset such as +01, then .json; it is taken at construction.
            this.FileName = fileName ?? "Log-" + DateTime.Now.ToString("yyyyMMddTHHmmssZzz") + ".json";
        }

        public Configuration(NameValueCollection AppSettings)
        {
            ApplicationName = ParseOrDefault(AppSettings["Logger:ApplicationName"], "Unknown");
            ApplicationVersion = ParseOrDefault(AppSettings["Logger:ApplicationVersion"], "Unknown");
            LogLocation = ParseOrDefault(AppSettings["Logger:LogLocation"],
                Path.Combine(Path.GetTempPath(), "Zalrevel Simulation", "Logs"));
            // The Level text is matched to a LoggingLevel name ignoring case; anything else leaves
            // INFO.
            Level = ParseOrDefault(AppSettings["Logger:Level"], LoggingLevel.INFO);
            EnableAutoCleanUp = ParseOrDefault(AppSettings["Logger:EnableAutoCleanUp"], true);
            FileRetentionCount = ParseOrDefault(AppSettings["Logger:FileRetentionCount"], 100);
            EnableRollingLogsBySize = ParseOrDefault(AppSettings["Logger:EnableRollingLogsBySize"], true);
            RollingLogsFileSizeLimitInMB = ParseOrDefault(AppSettings["Logger:RollingLogsFileSizeLimitInMB"], 5L);
            EnableAsyncLogging = ParseOrDefault(AppSettings["Logger:EnableAsyncLogging"], false);
            OverwriteLog = ParseOrDefault(AppSettings["Logger:OverWriteLog"], false);
            FileName = ParseOrDefault(AppSettings["Logger:FileName"], "Log-" + DateTime.Now.ToString("yyyyMMddTHHmmssZzz") + ".json");

            string hooksValue = ParseOrDefault(AppSettings["Logger:Hooks"], string.Empty);
            Hooks = ParseHookList(hooksValue);
        }

        /// <summary>
        /// Null means the key is absent and returns the default. Enums parse by name ignoring case;
        /// other types go through Convert.ChangeType, so "yes" for a bool or "5.5" for an int
        /// throws and the default is returned.
        /// </summary>
        private T ParseOrDefault<T>(string value, T defaultValue)
        {
            if (value == default)
                return defaultValue;

            try
            {
                if (typeof(T).IsEnum)
                    return (T) Enum.Parse(typeof(T), value, true);

                return (T) Convert.ChangeType(value, typeof(T));
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Keeps each separated piece that Enum.TryParse accepts, in order, dropping unknown pieces
        /// silently and keeping duplicates; matching here is case-sensitive, unlike ParseOrDefault.
        /// </summary>
        private static IEnumerable<HookType> ParseHookList(string value, char seperator = ',')
        {
            List<HookType> items = new();
            value.Split(seperator).ToList().ForEach(itemString =>
            {
                if (Enum.TryParse(itemString, out HookType item))
                {
                    items.Add(item);
                }
            });
            return items;
        }
    }
}
