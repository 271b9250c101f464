/*
 * Records basic machine identity on Windows. It queries WMI Win32_ComputerSystem for name,
 * manufacturer, model and SKU, then logs them as one entry through a separate logger that writes
 * to a temporary directory under the file name "WMI_system". The logger is disposed before its
 * files are copied to the destination. On other platforms it only warns and returns.
 */
using Lleap.Common.Logger.Enums;
using Lleap.Common.Logger.Models;
using Lleap.Common.Logger.Utils;
using Lleap.Common.Logger.Utils.Models;
using System.Management;


namespace Lleap.Common.Logger.LogCollector.LogCollectors
{

    public class SystemInfoLogCollector : ILogCollector
    {
        public LogType LogType => LogType.SYSTEM_INFO;
        public void CollectLogs(string destinationPath)
        {
            if (!SystemUtils.IsWindows())
            {
                LogCollectorService.Logger.Warn("Platform is not windows and OSInfoLogCollector uses WMI Queries; Cannot Proceed.");

                return;
            }

            // The fileName given here is the same name that the copy step below matches on.
            var configuration = new Configuration(
                "LLEAP", string.Empty, LoggingLevel.DEBUG, true, 100, true, 5, false,true, [], Constants.TEMP_DIRECTORY_FOR_LOG_COLLECTOR, fileName:"WMI_system"
            );
            var logger = LoggerFactory.Logger(configuration);

            using ManagementObjectSearcher searcher = new("SELECT * FROM Win32_ComputerSystem");
            using ManagementObjectCollection collection = searcher.Get();
            SystemInfo info = new();
            // If the query returns several rows, the last row's values win. If it returns none,
            // info is logged with its default fields.
            foreach (var computerSystem in collection)
            {
                // A null row or null value leaves the field null.
                info.Name = computerSystem?.Properties["Name"]?.Value?.ToString();
                info.Manufacturer = computerSystem?.Properties["Manufacturer"]?.Value?.ToString();
                info.Model = computerSystem?.Properties["Model"]?.Value?.ToString();
                info.SKU = computerSystem?.Properties["SystemSKUNumber"]?.Value?.ToString();
            }
            logger.Info("SYSTEM.INFO", null, info);
            logger.Dispose();

            SystemUtils.CopyFiles(destinationPath, configuration.LoggingDirectory, string.Empty, "WMI_system");


        }
    }
}
