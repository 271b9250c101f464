/*
 * Copies client-side application logs into the given folder from fixed locations under the temp
 * path, app data, common app data and program files. The temp-path folders in CLIENT_LOGS are
 * copied with an empty third argument. Most of the other sources pass a source-specific tag such
 * as "Client_" or "SV_", and some narrow the copy with a file pattern.
 */
using System.Collections.Generic;
using System.IO;
using Lleap.Common.Logger.Enums;
using Lleap.Common.Logger.Utils;

namespace Lleap.Common.Logger.LogCollector.LogCollectors
{
  public class ClientLogCollector : ILogCollector
  {
    public LogType LogType => LogType.CLIENT;

    /// <summary>
    /// Path.GetTempPath is per user, so which of these folders exist depends on the account that
    /// runs the collector.
    /// </summary>
    private static readonly IList<string> CLIENT_LOGS = new List<string>
    {
      Path.Combine(Path.GetTempPath(), "SimSW", "ClientLogs"),
      Path.Combine(Path.GetTempPath(), "Zalrevel Simulation Setup Assistant", "Logs"),
      Path.Combine(Path.GetTempPath(), "SimStore2020", "Logs"),
      Path.Combine(Path.GetTempPath(), "ZalrevelScenarioCloud", "Logs"),
      Path.Combine(Path.GetTempPath(), "Zalrevel Simulation", "Logs"),
    };

    private static readonly IList<string> CONFIG_LOGS = new List<string>
    {
      Path.Combine(Constants.APP_DATA_PATH, "Zalrevel Network Configuration", "Logs"),
      Path.Combine(Constants.APP_DATA_PATH, "Zalrevel Network Configuration", "WRN500")
    };

    public void CollectLogs(string destinationPath)
    {
      foreach (var clientLog in CLIENT_LOGS)
      {
        SystemUtils.CopyFiles(destinationPath, clientLog, "");
      }

      foreach (var configLog in CONFIG_LOGS)
      {
        // The "3GClient_" tag contains "3G", so LogCollectorService.IgnoreFilesOnSize never
        // deletes these files, whatever their size.
        SystemUtils.CopyFiles(destinationPath, configLog, "3GClient_", "*", true, false);
      }

      var manikinUpdatePath = Path.Combine(Constants.APP_DATA_PATH, "zalrevel manikin update", "Logs");
      SystemUtils.CopyFiles(destinationPath, manikinUpdatePath, "ManikinUpdate_", "*", true, false);

      var configToolPath = Path.Combine(Constants.APP_DATA_PATH, "SimMan 3G Configuration Tool", "Logs");
      // "3GUpdate_" also keeps these files out of the size-based deletion.
      SystemUtils.CopyFiles(destinationPath, configToolPath, "3GUpdate_", "*", true, false);

      var clientPath = Path.Combine(Constants.COMMON_APP_DATA_PATH, "Zalrevel Medical", "LLEAP");
      SystemUtils.CopyFiles(destinationPath, clientPath, "Client_", "*", true, false);

      var simViewerPath = Path.Combine(Constants.COMMON_APP_DATA_PATH, "SimVentures", "SimViewer");
      // Only files matching "*SimViewer_*" in that folder are taken.
      SystemUtils.CopyFiles(destinationPath, simViewerPath, "SV_", "*SimViewer_*", true, false);

      var updateSimulationPath = Path.Combine(Constants.COMMON_APP_DATA_PATH, "B-Line Medical", "Meteor.Zalrevel.Lleap.UiPlugin", "Logs");
      SystemUtils.CopyFiles(destinationPath, updateSimulationPath, "SC_", "*", true, false);

      var addonAsl5000Path = Path.Combine(Constants.PROGRAM_FILES_PATH, "IngMar Medical", "ASLConnector", "Logs");
      SystemUtils.CopyFiles(destinationPath, addonAsl5000Path, "Client_ASL5000_", "*", true, false);

      // Both calls read the temp root itself but select files by pattern: one file by exact name,
      // then any BLEQcpr logs.
      SystemUtils.CopyFiles(destinationPath, Path.GetTempPath(), "Connectify_", "ConnectifyUnicodeInstall.txt", true, false);
      SystemUtils.CopyFiles(destinationPath, Path.GetTempPath(), string.Empty, "*BLEQcprLog_*", true, false);

      // The same BLEQcpr pattern is applied to the common app data copy of those logs.
      SystemUtils.CopyFiles(destinationPath, Path.Combine(Constants.COMMON_APP_DATA_PATH, "Zalrevel Medical", "BLEQcpr", "Logs"), string.Empty, "*BLEQcprLog_*", false, false);
    }
  }
}
