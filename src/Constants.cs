using System;
using System.IO;

namespace Lleap.Common.Logger
{
    /// <summary>
    /// Folders and sizes shared by the logger and the log collector. The collector's three folders
    /// lie apart from every folder a collector reads and from one another.
    /// </summary>
    public static class Constants
    {
        public static readonly string APP_DATA_PATH = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        public static readonly string LOCAL_APP_DATA_PATH = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        public static readonly string COMMON_APP_DATA_PATH = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        public static readonly string PROGRAM_FILES_PATH = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
        public static readonly string SYSTEM_ROOT_PATH = Environment.GetFolderPath(Environment.SpecialFolder.Windows);

        public static readonly string TEMP_DIRECTORY_FOR_LOG_COLLECTOR = Path.Combine(Path.GetTempPath(), "Zalrevel LogCollector");
        public static readonly string TEMP_DIRECTORY_FOR_GATHERING_LOGS = Path.Combine(Path.GetTempPath(), "Zalrevel Gathered Logs");
        public static readonly string DEFAULT_OUTPUT_FOR_COLLECTED_LOGS = Path.Combine(Path.GetTempPath(), "Zalrevel Collected Logs");

        public static long GET_BYTES_FROM_MB(long MB) => MB * 1024 * 1024;
    }
}
