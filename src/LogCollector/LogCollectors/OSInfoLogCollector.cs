/*
 * Reads operating system details through the WMI class Win32_OperatingSystem, writes them as one
 * structured INFO entry through a dedicated logger, then copies that logger's files into the
 * destination. On non-Windows it only warns through LogCollectorService.Logger, which a service
 * constructor must have set. The dedicated logger writes under TEMP_DIRECTORY_FOR_LOG_COLLECTOR
 * and is disposed before its files are copied; the service deletes that folder after zipping.
 */
using System;
using System.Management;
using Lleap.Common.Logger.Enums;
using Lleap.Common.Logger.Models;
using Lleap.Common.Logger.Utils;
using Lleap.Common.Logger.Utils.Models;

namespace Lleap.Common.Logger.LogCollector.LogCollectors
{
  public class OSInfoLogCollector : ILogCollector
  {
    public LogType LogType => LogType.OS_INFO;

    public void CollectLogs(string destinationPath)
    {
      if (!SystemUtils.IsWindows())
      {
        LogCollectorService.Logger.Warn("Platform is not windows and OSInfoLogCollector uses WMI Queries; Cannot Proceed.");
        return;
      }

      // The last argument, "WMI_os", is also the search pattern given to the final CopyFiles call.
      var config = new Configuration("LLEAP", "", LoggingLevel.DEBUG, true, 100, true, 5, false, true, new HookType[] { },
        Constants.TEMP_DIRECTORY_FOR_LOG_COLLECTOR, null, "WMI_os");

      var logger = Lleap.Common.Logger.LoggerFactory.Logger(config);

      using var osQuery = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem");
      using var collection = osQuery.Get();
      var info = new OSInfo();

      // Each pass overwrites every field, so if the query returned several instances, info would
      // hold the last one's values.
      foreach (var osObj in collection)
      {
        // Convert turns a null property value into 0, false or an empty string, so a missing value
        // is logged as a default rather than causing an error.
        info.CountryCode = Convert.ToUInt32(osObj.Properties["CountryCode"].Value);
        info.DataExecutionPrevention_Available = Convert.ToBoolean(osObj.Properties["DataExecutionPrevention_Available"].Value);
        info.DataExecutionPrevention_32BitApplications =
          Convert.ToBoolean(osObj.Properties["DataExecutionPrevention_32BitApplications"].Value);
        info.DataExecutionPrevention_Drivers = Convert.ToBoolean(osObj.Properties["DataExecutionPrevention_Drivers"].Value);
        info.DataExecutionPrevention_SupportPolicy = Convert.ToUInt32(osObj.Properties["DataExecutionPrevention_SupportPolicy"].Value);
        info.Distributed = Convert.ToBoolean(osObj.Properties["Distributed"].Value);
        info.EncryptionLevel = Convert.ToUInt32(osObj.Properties["EncryptionLevel"].Value);
        // Win32_OperatingSystem reports these memory sizes in kilobytes as unsigned 64-bit values.
        // Convert.ToUInt32 throws OverflowException above 4,294,967,295, and that exception
        // propagates out of CollectLogs.
        info.FreePhysicalMemory = Convert.ToUInt32(osObj.Properties["FreePhysicalMemory"].Value);
        info.FreeSpaceInPagingFiles = Convert.ToUInt32(osObj.Properties["FreeSpaceInPagingFiles"].Value);
        info.FreeVirtualMemory = Convert.ToUInt32(osObj.Properties["FreeVirtualMemory"].Value);
        // The date values stay as WMI's raw CIM datetime strings and are not parsed.
        info.InstallDate = Convert.ToString(osObj.Properties["InstallDate"].Value);
        info.LocalDateTime = Convert.ToString(osObj.Properties["LocalDateTime"].Value);
        info.TotalSwapSpaceSize = Convert.ToUInt32(osObj.Properties["TotalSwapSpaceSize"].Value);
        info.TotalVirtualMemorySize = Convert.ToUInt32(osObj.Properties["TotalVirtualMemorySize"].Value);
        info.TotalVisibleMemorySize = Convert.ToUInt32(osObj.Properties["TotalVisibleMemorySize"].Value);
        info.MaxProcessMemorySize = Convert.ToString(osObj.Properties["MaxProcessMemorySize"].Value);
        info.MaxNumberOfProcesses = Convert.ToUInt32(osObj.Properties["MaxNumberOfProcesses"].Value);
        info.Organization = Convert.ToString(osObj.Properties["Organization"].Value);
      }

      logger.Info("OS.INFO", null, info);
      logger.Dispose();

      SystemUtils.CopyFiles(destinationPath, config.LoggingDirectory, string.Empty, "WMI_os", true, false);
    }
  }
}
