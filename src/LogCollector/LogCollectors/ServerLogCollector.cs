/*
 * Copies the Smalldump and Logs folders of Zalrevel Simulation under the temp path into the
 * destination. Each is passed with its paired map value as the third argument, for example
 * "Zalrevel Simulation_ServerLogs" for the Logs folder. ClientLogCollector's CLIENT_LOGS also
 * lists that Logs folder, so when both types are selected its files are copied into both per-type
 * subfolders.
 */
using System.Collections.Generic;
using System.IO;
using Lleap.Common.Logger.Enums;
using Lleap.Common.Logger.Utils;

namespace Lleap.Common.Logger.LogCollector.LogCollectors
{
  public class ServerLogCollector : ILogCollector
  {
    public LogType LogType => LogType.SERVER;

    private static readonly IDictionary<string, string> SERVER_LOGS_DIR_TO_DEST_NAME_MAP = new Dictionary<string, string>
    {
      {Path.Combine(Path.GetTempPath(), "Zalrevel Simulation", "Smalldump"), "Zalrevel Simulation_Smalldump"},
      {Path.Combine(Path.GetTempPath(), "Zalrevel Simulation", "Logs"), "Zalrevel Simulation_ServerLogs"},
    };

    public void CollectLogs(string destinationPath)
    {
      foreach (var serverLog in SERVER_LOGS_DIR_TO_DEST_NAME_MAP)
      {
        var logDirectory = serverLog.Key;
        var destination = serverLog.Value;

        SystemUtils.CopyFiles(destinationPath, logDirectory, destination, "*", true, true, false);
      }

    }
  }
}
