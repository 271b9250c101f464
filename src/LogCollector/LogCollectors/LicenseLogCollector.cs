/*
 * Copies the files of the SimSW Errors folder under common app data into the destination with an
 * empty third argument.
 */
using System.IO;
using Lleap.Common.Logger.Enums;
using Lleap.Common.Logger.Utils;

namespace Lleap.Common.Logger.LogCollector.LogCollectors
{
  public class LicenseLogCollector : ILogCollector
  {
    public LogType LogType => LogType.LICENSE;

    public void CollectLogs(string destinationPath)
    {
      var licensePath = Path.Combine(Constants.COMMON_APP_DATA_PATH, "Zalrevel Medical", "SimSW", "Errors");
      SystemUtils.CopyFiles(destinationPath, licensePath, "");
    }
  }
}
