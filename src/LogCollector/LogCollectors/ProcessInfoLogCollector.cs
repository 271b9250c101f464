/*
 * Writes one PROCESS.INFO entry for each running process, with values read from
 * System.Diagnostics.Process, through a dedicated logger. It disposes that logger and then copies
 * its "WMI_processes" files into the destination. The Windows check and the temporary logging
 * folder follow OSInfoLogCollector.
 */
using System.Diagnostics;
using Lleap.Common.Logger.Enums;
using Lleap.Common.Logger.Models;
using Lleap.Common.Logger.Utils;
using Lleap.Common.Logger.Utils.Models;

namespace Lleap.Common.Logger.LogCollector.LogCollectors
{
  public class ProcessInfoLogCollector : ILogCollector
  {
    public LogType LogType => LogType.PROCESS_INFO;

    public void CollectLogs(string destinationPath)
    {
      if (!SystemUtils.IsWindows())
      {
        LogCollectorService.Logger.Warn("Platform is not windows and OSInfoLogCollector uses WMI Queries; Cannot Proceed.");
        return;
      }

      var config = new Configuration("LLEAP", "", LoggingLevel.DEBUG, true, 100, true, 5, false, true, new HookType[] { }, 
        Constants.TEMP_DIRECTORY_FOR_LOG_COLLECTOR, null, "WMI_processes");

      var processes = Process.GetProcesses();

      var logger = Lleap.Common.Logger.LoggerFactory.Logger(config);

      foreach (var process in processes)
      {
        var procInfo = new ProcInfo
        {
          Process = process.ProcessName + ".exe",
          Description = process.ProcessName,
          ExecPath = SystemUtils.ProcessExecutablePath(process),
          AllocatedPagedMemory = process.PagedSystemMemorySize64,
          AllocatedNonPagedMemory = process.NonpagedSystemMemorySize64,
          PeakUsedMemory = process.PeakPagedMemorySize64,
          AllocatedPhysicalMemory = process.WorkingSet64,
          PeakPhysicalMemory = process.PeakWorkingSet64,
        };

        logger.Info("PROCESS.INFO", null, procInfo);
      }

      logger.Dispose();

      SystemUtils.CopyFiles(destinationPath, config.LoggingDirectory, string.Empty, "WMI_processes", true, false);
    }
  }
}
