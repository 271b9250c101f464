/*
 * Copies every temp-folder file whose name ends in "Install.txt" into the destination with the
 * "Installation_" tag, which also matches the ConnectifyUnicodeInstall.txt file that
 * ClientLogCollector copies.
 */
using System.IO;
using Lleap.Common.Logger.Enums;
using Lleap.Common.Logger.Utils;

namespace Lleap.Common.Logger.LogCollector.LogCollectors
{
  public class InstallationLogCollector : ILogCollector
  {
    public LogType LogType => LogType.INSTALLATION;

    public void CollectLogs(string destinationPath)
    {
      SystemUtils.CopyFiles(destinationPath, Path.GetTempPath(), "Installation_", "*Install.txt");
    }
  }
}
