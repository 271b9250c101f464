/*
 * Copies only BDD.log from DeploymentLogs under the Windows system root, with an empty third
 * argument.
 */
using System.IO;
using Lleap.Common.Logger.Enums;
using Lleap.Common.Logger.Utils;

namespace Lleap.Common.Logger.LogCollector.LogCollectors
{
  public class MDTLogCollector : ILogCollector
  {
    public LogType LogType => LogType.MDT;

    public void CollectLogs(string destinationPath)
    {
      var mdtPath = Path.Combine(Constants.SYSTEM_ROOT_PATH, "Temp", "DeploymentLogs");
      SystemUtils.CopyFiles(destinationPath, mdtPath, string.Empty, "BDD.log");
    }
  }
}
