/*
 * Copies Windows event and error-reporting data into the given folder: matching files from the
 * Sysnative Config and winevt Logs folders, the application's saved event logs, the machine-wide
 * and per-user WER folders, and dump files. Each WER copy catches only
 * UnauthorizedAccessException, so one denied folder does not stop the rest. The dump copy catches
 * any exception. A failure in the earlier copies reaches LogCollectorService, which logs it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Lleap.Common.Logger.Enums;
using Lleap.Common.Logger.Utils;

namespace Lleap.Common.Logger.LogCollector.LogCollectors
{
  public class EventLogCollector : ILogCollector
  {
    public LogType LogType => LogType.EVENT;

    private static readonly IList<string> EVENT_LOGS = new List<string>
    {
      Path.Combine(Constants.SYSTEM_ROOT_PATH, "Sysnative", "Config"),
      Path.Combine(Constants.SYSTEM_ROOT_PATH, "Sysnative", "winevt", "Logs"),
    };

    public void CollectLogs(string destinationPath)
    {
      foreach (var eventLog in EVENT_LOGS)
      {
        // Only files whose names contain "Microsoft-Windows-" are copied.
        SystemUtils.CopyFiles(destinationPath, eventLog, "EVENTS_", "*Microsoft-Windows-*", false, false);

      }

      var eventLogsPath = Path.Combine(Path.GetTempPath(), "Zalrevel Simulation", "Logs", "EventLogs");
      SystemUtils.CopyFiles(destinationPath, eventLogsPath, "EVENTS_E_");

      var dataWerPath = Path.Combine(Constants.COMMON_APP_DATA_PATH, "Microsoft", "Windows", "WER");

      try
      {
        // The "WER_" and "WER2_" tags keep the machine-wide and per-user WER trees apart in the
        // destination.
        SystemUtils.CopyDirectory(destinationPath, dataWerPath, "WER_");
      }
      catch (UnauthorizedAccessException)
      {
        // The null-conditional call allows the static Logger to be unset when no service has been
        // constructed.
        LogCollectorService.Logger?.Warn("Access to " + dataWerPath + " Denied");
      }

      var localWerPath = Path.Combine(Constants.LOCAL_APP_DATA_PATH, "Microsoft", "Windows", "WER");

      try
      {
        SystemUtils.CopyDirectory(destinationPath, localWerPath, "WER2_");
      }
      catch (UnauthorizedAccessException)
      {
        LogCollectorService.Logger?.Warn("Access to " + localWerPath + " Denied");
      }

      var winErrorPath = Path.Combine(Path.GetTempPath(), "Zalrevel Simulation", "Logs", "WinErrors");

      try
      {
        SystemUtils.CopyFiles(destinationPath, winErrorPath, "WER_Dump_", "*", true, false);
      }
      catch (Exception e)
      {
        LogCollectorService.Logger?.Warn("Error copying win error log files: " + e.Message);
      }
    }
  }
}
